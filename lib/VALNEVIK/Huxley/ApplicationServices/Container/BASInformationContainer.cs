/*
 * Holds BAS link options with a flag that tells whether the options are new.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class BASInformationContainer : IBASInformationContainer
    {
        public IBASLinkOptions Options { get; set; }
        public bool IsNewOption { get; set; }
    }
}

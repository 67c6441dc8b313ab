/*
 * Reads the stored activity statement link options into a container for the options screen; when
 * none are stored, fresh options are used instead.
 */
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The activity statement options screen's context.</summary>
    public class BASInformationContext : UIContext
    {
        public BASInformationContext(IUIContext context) : base(context)
        {
        }

        public IBASInformationContainer GetBASInformationContainerObject()
        {
            var service = CreateService<IBASLinkOptionsService>(false);
            // IsNewOption is true exactly when the service reports that no options are stored.
            return new BASInformationContainer { Options = service.GetBASLinkOptions() ?? service.GetNewBASLinkOptions(), IsNewOption = !service.HasBASLinkOptions() };
        }
    }
}

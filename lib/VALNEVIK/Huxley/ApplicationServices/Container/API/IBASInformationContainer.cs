using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The activity statement options, and whether they have been saved before.</summary>
    public interface IBASInformationContainer : IObjectContainer
    {
        IBASLinkOptions Options { get; set; }
        bool IsNewOption { get; }
    }
}

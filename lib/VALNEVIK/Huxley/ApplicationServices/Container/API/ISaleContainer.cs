using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A quote, order or invoice being entered, with what its screen needs to know.</summary>
    public interface ISaleContainer : IObjectContainer
    {
        /// <summary>Whether the file stocks items in more than one location; null when not yet known.</summary>
        bool? IsMultiLocationExists { get; set; }
    }
}

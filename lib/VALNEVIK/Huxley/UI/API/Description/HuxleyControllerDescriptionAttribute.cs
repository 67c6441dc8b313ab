using System;

namespace VALNEVIK.Huxley.UI.API.Description
{
    /// <summary>Describes a controller and the base controller and proxy it is built on.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HuxleyControllerDescriptionAttribute : Attribute
    {
        public string Description { get; set; }
        public string BaseController { get; set; }
        public string BaseProxy { get; set; }
    }
}

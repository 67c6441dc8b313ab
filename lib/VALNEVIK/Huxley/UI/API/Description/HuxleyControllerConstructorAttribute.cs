using System;

namespace VALNEVIK.Huxley.UI.API.Description
{
    /// <summary>What a controller is opened with: the types of the parameters it takes that are not triggers.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HuxleyControllerConstructorAttribute : Attribute
    {
        public string Description { get; set; }
        public Type[] NonTriggerParameterTypes { get; set; }
    }
}

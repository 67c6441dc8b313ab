using System;

namespace VALNEVIK.Huxley.UI.API.Description
{
    /// <summary>The events a controller sends and listens to, and the notifications it raises.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HuxleyControllerTriggersAttribute : Attribute
    {
        public Type[] SendsTo { get; set; }
        public Type[] ListensTo { get; set; }
        public Type[] Notifications { get; set; }
    }
}

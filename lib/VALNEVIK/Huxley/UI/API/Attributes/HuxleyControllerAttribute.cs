using System;

namespace VALNEVIK.Huxley.UI.API.Attributes
{
    /// <summary>Marks a class as a controller, with whether its screen opens at start up.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HuxleyControllerAttribute : Attribute
    {
        public HuxleyControllerAttribute(StartupScreen startupScreen)
        {
            StartupScreen = startupScreen;
        }

        public StartupScreen StartupScreen { get; }
    }
}

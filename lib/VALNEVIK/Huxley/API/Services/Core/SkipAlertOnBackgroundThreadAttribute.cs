using System;

namespace VALNEVIK.Huxley.API.Services.Core
{
    /// <summary>Marks a service member whose failures, when called on a background thread, are not shown to the user.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SkipAlertOnBackgroundThreadAttribute : Attribute
    {
    }
}

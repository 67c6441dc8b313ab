using System;

namespace VALNEVIK.Huxley.UI.API.Attributes
{
    /// <summary>Marks a member that other members of its screen depend on having run first.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class DependencyAttribute : Attribute
    {
    }
}

using System;

namespace VALNEVIK.Huxley.UI.Framework.ModelProperties
{
    /// <summary>Says that a property's value follows from the named properties.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class DependsOnAttribute : Attribute
    {
        public DependsOnAttribute(params string[] propertyNames)
        {
            PropertyNames = propertyNames ?? new string[0];
        }

        public string[] PropertyNames { get; }
    }
}

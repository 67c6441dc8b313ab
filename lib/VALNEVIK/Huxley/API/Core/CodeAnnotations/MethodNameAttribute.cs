using System;

namespace VALNEVIK.Huxley.API.Core.CodeAnnotations
{
    /// <summary>The name a form's actions use to find a controller member.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class MethodNameAttribute : Attribute
    {
        public MethodNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

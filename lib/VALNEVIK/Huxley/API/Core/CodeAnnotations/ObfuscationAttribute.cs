using System;

namespace VALNEVIK.Huxley.API.Core.CodeAnnotations
{
    /// <summary>Marks what a release build may rename; members found by name are excluded.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class ObfuscationAttribute : Attribute
    {
        public bool Exclude { get; set; } = true;
        public bool ApplyToMembers { get; set; } = true;
    }
}

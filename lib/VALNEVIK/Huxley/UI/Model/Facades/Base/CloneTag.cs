using System;

namespace VALNEVIK.Huxley.UI.Model.Facades.Base
{
    /// <summary>Marks a property of a UI model that is copied when a record is cloned, in ascending order.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CloneTag : Attribute
    {
        public CloneTag(int order)
        {
            this.order = order;
        }

        public int order { get; }
    }
}

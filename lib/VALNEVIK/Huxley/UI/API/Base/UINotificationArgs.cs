using System;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>What a screen reports back to the screen that opened it: the entity it saved.</summary>
    public class UINotificationArgs : EventArgs
    {
        public UINotificationArgs(EntityInfo entity)
        {
            Entity = entity ?? EntityInfo.Empty;
        }

        public EntityInfo Entity { get; }

        public T GetParameter<T>(int index)
        {
            return Entity.GetParameter<T>(index);
        }
    }
}

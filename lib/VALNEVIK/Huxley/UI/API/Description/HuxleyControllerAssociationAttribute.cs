using System;

namespace VALNEVIK.Huxley.UI.API.Description
{
    /// <summary>The proxies and broadcast events linked to a controller, and the entities it never takes.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HuxleyControllerAssociationAttribute : Attribute
    {
        public Type[] LinkedProxiesAndBroadcastEvents { get; set; }
        public Type[] BlackListedEntities { get; set; }
    }
}

using System;

namespace AccountRight.UpdateServices
{
    /// <summary>An update the user chose to be reminded of later: its version and until when it waits.</summary>
    public class UpdateStateStoreItem
    {
        public string Version { get; set; }
        public DateTime DeferredUntilUtc { get; set; }
    }
}

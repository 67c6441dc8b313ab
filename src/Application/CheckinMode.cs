using System;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    /// <summary>Why an online file's local copy is being checked in.</summary>
    [Flags]
    public enum CheckinMode
    {
        None = 0,
        CompanyFileOpen = 1,
        WorkOffline = 2,
        Sync = 4
    }
}

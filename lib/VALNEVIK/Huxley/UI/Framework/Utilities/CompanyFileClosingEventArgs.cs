using System.ComponentModel;

namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    /// <summary>A company file is about to close; a listener may cancel it.</summary>
    public class CompanyFileClosingEventArgs : CancelEventArgs
    {
        public CompanyFileClosingEventArgs(bool doBackupCheck)
        {
            DoBackupCheck = doBackupCheck;
        }

        public bool DoBackupCheck { get; }
    }
}

using System;
using System.Windows.Forms;

namespace VALNEVIK.Huxley.UI.Model.Facades.Sync
{
    /// <summary>How the check-in screen closed: OK once the changes were uploaded, otherwise with the failure.</summary>
    public class CheckInCompanyFileFormResults
    {
        public DialogResult Result { get; set; }
        public Exception Exception { get; set; }
    }
}

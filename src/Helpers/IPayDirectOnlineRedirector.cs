/*
 * Redirects to pay direct online, either silently or with a message over a parent form; the data
 * file GUID is nullable.
 */
using System;
using System.Windows.Forms;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public interface IPayDirectOnlineRedirector
    {
        void RedirectOnly(string serialNumber, Guid? dataFileGuid, string abn);
        void RedirectWithMessage(string serialNumber, Guid? dataFileGuid, string abn, Form parentForm);
    }
}

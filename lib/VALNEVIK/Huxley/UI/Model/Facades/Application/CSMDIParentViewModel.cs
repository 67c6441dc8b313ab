/*
 * Holds the main window's state as plain settable values with no change notification, so the
 * window must read them again after they change. Two values are derived on every read, from
 * CompanyFile and LoggedIntoCloud.
 */
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Application
{
    /// <summary>What the main window shows: the open company file, its menus' states and the status bar.</summary>
    public class CSMDIParentViewModel
    {
        public IUICompanyFile CompanyFile { get; set; }
        public string CompanyFileDisplayName { get; set; }
        public bool HasOpenCompanyFile => CompanyFile != null;
        public bool LoggedIntoCloud { get; set; }
        /// <summary>
        /// True only when signed in and an online file is open; LoggedIntoCloud with no file gives
        /// false, without reading IsOnlineFile.
        /// </summary>
        public bool IsLoggedIntoOnlineCompanyFile => LoggedIntoCloud && CompanyFile != null && CompanyFile.IsOnlineFile;
        public bool AllowChangeProductLevel { get; set; }
        public bool AllowOpenImportAssistApplication { get; set; }
        public bool IsChangeSerialNumberAvailable { get; set; }
        public bool UploadCompanyFileMenuVisible { get; set; }
        public bool UploadCompanyFileMenuEnabled { get; set; }
        public bool DiagnosticMode { get; set; }
        public string StatusBarText { get; set; }
        public string StatusBarSignedInText { get; set; }
    }
}

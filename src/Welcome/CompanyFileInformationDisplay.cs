/*
 * Adds display text to company-file recent-list information: plain and RTF forms of the file name
 * with a location label, and a last-opened line. Computer works out the location on first use:
 * null for cloud files, the recent-list computer name for network-mode files, and otherwise a My
 * Library or My Computer label. The copy constructor takes over the name, display name,
 * last-opened date, last user and last session.
 */
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.Utilities.Context;
using VALNEVIK.Huxley.UI.Resources;
using System;

namespace VALNEVIK.Huxley.UI.Controllers.Welcome
{
    public class CompanyFileInformationDisplay : CompanyFileInformation
    {
        private string _computer;

        public CompanyFileInformationDisplay() { }

        public CompanyFileInformationDisplay(CompanyFileInformation fileInfo)
        {
            // A null source is rejected at once rather than failing part-way through the copy.
            if (fileInfo == null) throw new ArgumentNullException("fileInfo");
            this.CompanyFileName = fileInfo.CompanyFileName;
            this.CompanyFileDisplayName = fileInfo.CompanyFileDisplayName;
            this.LastOpened = fileInfo.LastOpened;
            this.LastUserId = fileInfo.LastUserId;
            this.LastSession = fileInfo.LastSession;
        }

        public string CompanyFileNameDisplayText
        {
            get
            {
                string currentComputer = Computer;
                // A blank or null Computer, as for cloud files, shows only the truncated name;
                // otherwise two spaces and the computer follow it.
                bool isLocalFile = string.IsNullOrWhiteSpace(currentComputer);
                return String.Format("{0}{1}",
                    GetCompanyFileNameForDisplay(truncate: true, formatRTF: false),
                    (isLocalFile ? null : "  " + currentComputer));
            }
        }

        public string CompanyFileNameDisplayRTF
        {
            get
            {
                // The name is set in 10pt Arial (fs20 is in half-points), then the computer in 9pt
                // grey (colour table entry 1, RGB 128,128,128), before restoring the defaults. A
                // null Computer adds nothing.
                return @"{\rtf1\ansi\ansicpg1252\deff0\deflang3081{\fonttbl{\f0\fswiss\fcharset0 Arial;}}{\colortbl ;\red128\green128\blue128;}{\*\generator Msftedit 5.41.15.1507;}\viewkind4\uc1\pard\f0\fs20 " + this.GetCompanyFileNameForDisplay(truncate: true, formatRTF: true) + @" \cf1\fs18  " + Computer + @"\cf0\fs20\par}";
            }
        }

        public string Computer
        {
            get
            {
                // Because the cache test is for null, a cloud file's null result is never kept,
                // and DetermineComputerName runs again on every access.
                return _computer ?? (_computer = DetermineComputerName(CompanyFileName));
            }
        }

        private string DetermineComputerName(string fileName)
        {
            if (CompanyFileConstants.IsCloudFile(fileName))
                return null;
            if (CompanyFileConstants.IsNetworkModeFile(fileName))
                return FormattingUtility.GetMruComputerName(fileName);
            return IsInMyLocalLibrary(fileName) ? Languages.Welcome_MyLibrary : Languages.Welcome_MyComputer;
        }

        private bool IsInMyLocalLibrary(string fileName)
        {
            return new MyLocalLibraryPathHelper().IsFileInLibrary(fileName);
        }

        public string LastOpenedDisplay
        {
            // The "d" format gives the short date pattern of the current culture.
            get { return Languages.Welcome_LastOpened + " " + this.LastOpened.ToString("d"); }
        }
    }
}

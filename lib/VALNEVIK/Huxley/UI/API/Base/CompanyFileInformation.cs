using System;
using System.IO;
using VALNEVIK.Huxley.Utilities.Context;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>A company file the user opened: where it is, what it is called and when it was last opened.</summary>
    public class CompanyFileInformation
    {
        private const int DisplayLength = 40;

        public string CompanyFileName { get; set; }

        public string CompanyFileDisplayName { get; set; }

        public DateTime LastOpened { get; set; }

        public string LastUserId { get; set; }

        public string LastSession { get; set; }

        public Guid? GetCloudFileId()
        {
            return CompanyFileConstants.IsCloudFile(CompanyFileName)
                ? Guid.Parse(CompanyFileName.Substring(CompanyFileConstants.CloudFilePrefix.Length))
                : (Guid?)null;
        }

        /// <summary>The display name (else the file's name), shortened with an ellipsis if asked, escaped for RTF if asked.</summary>
        public string GetCompanyFileNameForDisplay(bool truncate, bool formatRTF)
        {
            var name = string.IsNullOrEmpty(CompanyFileDisplayName) ? Path.GetFileNameWithoutExtension(CompanyFileName ?? "") : CompanyFileDisplayName;
            if (truncate && name.Length > DisplayLength)
            {
                name = name.Substring(0, DisplayLength - 3) + "...";
            }
            return formatRTF ? name.Replace(@"\", @"\\").Replace("{", @"\{").Replace("}", @"\}") : name;
        }
    }
}

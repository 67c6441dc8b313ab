using System;
using System.Collections.Generic;

namespace AccountRight.UpdateServices
{
    /// <summary>What the update server is asked: the running program, the company file, and where to download to.</summary>
    public class UpdateRequest
    {
        public string CountryCode { get; set; }
        public int ProductCode { get; set; }
        public string SerialNumber { get; set; }
        public Version VersionOfProduct { get; set; }
        public IEnumerable<Version> InstalledVersions { get; set; }
        public bool IsClientInstallerUpdate { get; set; }
        public string FileVersion { get; set; }
        public string ServiceUrl { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsResuming { get; set; }
        public string DownloadFolder { get; set; }
        public bool WaitForLonger { get; set; }
    }
}

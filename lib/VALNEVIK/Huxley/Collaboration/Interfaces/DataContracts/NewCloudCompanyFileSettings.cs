using System;

namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>What the online service needs to make an online company file from a local one.</summary>
    public class NewCloudCompanyFileSettings
    {
        public string SerialNumber { get; set; }
        public int ProductCode { get; set; }
        public string CompanyName { get; set; }
        public string CloudFileDisplayName { get; set; }
        public string CompanyFileId { get; set; }
        public int RegionCode { get; set; }
        public Guid DataFileGuid { get; set; }
        public string DatabaseFileName { get; set; }
    }
}

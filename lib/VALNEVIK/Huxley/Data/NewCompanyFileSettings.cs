/*
 * Settings gathered to create a new company file: the names and folder, the region, the financial
 * year and conversion details, the account list choices, and the server location.
 */
using System;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Services.Helpers.NewCompanyFileService;

namespace VALNEVIK.Huxley.Data
{
    public class NewCompanyFileSettings : INewCompanyFileSettings
    {
        public const string FileExtension = ".myox";

        public string CompanyName { get; set; }
        public string DatabaseName { get; set; }
        public string Folder { get; set; }
        /// <summary>
        /// Joins Folder with DatabaseName plus FileExtension, treating null as empty. For example,
        /// Folder C:\Files with DatabaseName Shop gives C:\Files\Shop.myox, and a null Folder gives
        /// just Shop.myox.
        /// </summary>
        public string DatabaseFileName => System.IO.Path.Combine(Folder ?? "", (DatabaseName ?? "") + FileExtension);
        public ComplianceRegion Country { get; set; }
        public int ProductCode { get; set; }
        public short CurrentFinancialYear { get; set; }
        public int LastFinancialMonth { get; set; }
        public int MonthToConvert { get; set; }
        public DateTime ConversionMonth { get; set; }
        public int AccountingPeriod { get; set; }
        public CompanyFileLocation FileLocation { get; set; }
        public int AccountsListType { get; set; }
        public bool UseProvidedAccountList { get; set; }
        public string SerialNumber { get; set; }
        public string ServerName { get; set; }
        public int ServerLocatorPort { get; set; }
    }
}

/*
 * Mutable answers collected by the assistant and passed to the helper's validation and creation
 * calls, which can check them whole or one property at a time.
 */
using System;
using VALNEVIK.Huxley.API.Configuration;

namespace VALNEVIK.Huxley.API.Services.Helpers.NewCompanyFileService
{
    /// <summary>The answers of the new company file assistant.</summary>
    public interface INewCompanyFileSettings
    {
        string CompanyName { get; set; }
        string DatabaseName { get; set; }
        string Folder { get; set; }
        /// <summary>
        /// The only get-only member, so it can't be set through this interface.
        /// </summary>
        string DatabaseFileName { get; }
        ComplianceRegion Country { get; set; }
        int ProductCode { get; set; }
        /// <summary>
        /// A short, unlike the other year and month numbers here, which are ints.
        /// </summary>
        short CurrentFinancialYear { get; set; }
        int LastFinancialMonth { get; set; }
        int MonthToConvert { get; set; }
        DateTime ConversionMonth { get; set; }
        int AccountingPeriod { get; set; }
        CompanyFileLocation FileLocation { get; set; }
        int AccountsListType { get; set; }
        bool UseProvidedAccountList { get; set; }
        string SerialNumber { get; set; }
        string ServerName { get; set; }
        int ServerLocatorPort { get; set; }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The company file's settings and preferences, stored as its one settings record.
    /// </summary>
    public class CompanySettings :
        IUIProductProfile,
        IUICompanySettings,
        IUICompanyPreferences,
        IUIUserPreferences,
        IUICompanySendEmailProfile,
        ICompany,
        VALNEVIK.Huxley.API.Entities.IAccountingProperties,
        ICompanySettings,
        IIntCompanyPreferences
    {
        public string CompanyName { get; set; }
        public string ABN { get; set; }
        public ComplianceRegion ComplianceRegion { get; set; } = ComplianceRegion.AU;
        public ProductCode ProductCode { get; set; } = ProductCode.Premier;
        public string CurrencyCode { get; set; } = "AUD";
        public bool UseMultiCurrency2 { get; set; }
        public bool UseAccountantLinkCode { get; set; }
        public bool UseLiveCurrencyRates { get; set; }
        public bool LockPeriods { get; set; }
        public DateTime? LockDate { get; set; }
        public bool TrackCategories { get; set; }
        public bool WarnTransactionNoJobAssigned { get; set; }
        public bool GroupUndepositedFunds { get; set; }
        public PreferencesUseCategoryTrackingAction RequireCategory { get; set; }
        public bool UseMultiCurrency => UseMultiCurrency2;
        public bool ChangeableTransactions { get; set; } = true;
        public bool UseDailyAgeing { get; set; }
        public bool UseOnlineBackupRestore { get; set; }
        public int DaysInFirstAgePeriod { get; set; } = 30;
        public int DaysInSecondAgePeriod { get; set; } = 60;
        public int DaysInThirdAgePeriod { get; set; } = 90;
        public PreferencesIdentifyMonthlyAgeingPeriodsBy IdentifyAgeByMonthNumber { get; set; } = PreferencesIdentifyMonthlyAgeingPeriodsBy.Month;
        public bool SearchAccountsByName { get; set; }
        public bool SearchCustomersById { get; set; }
        public bool SearchItemsByName { get; set; }
        public int LastFiscalMonth { get; set; } = 6;
        public int NumberPeriods { get; set; } = 12;
        public int CurrentFiscalYear { get; set; } = DateTime.Today.Month > 6 ? DateTime.Today.Year + 1 : DateTime.Today.Year;
        public DateTime? PurgeDate { get; set; }
        public int DefaultSaleLayout { get; set; } = -1;
        public bool AllowNegativeInventory { get; set; }
        /// <summary>The names of the three item custom fields; none set means the plain numbered names.</summary>
        public List<string> ItemCustomFieldNames { get; set; }
        public PreferencesUseTimesheetsAction UseTimesheetsAction { get; set; }
        public int TimeBillingUnitMinutes { get; set; } = 15;
        public bool UseBillingUnitForActivitySlips { get; set; }
        public bool RoundTimerCalculatedTime { get; set; }
        public int RoundTimerCalculatedTimeAction { get; set; } = 1;
        public int RoundTimerCalculatedTimeIncrements { get; set; } = 15;
        public int DefaultPurchaseLayout { get; set; } = 1;
        public int DefaultCustomerTaxStatusTaxCodeId { get; set; }
        public int DefaultCustomerFreightTaxCodeId { get; set; }
        public int DefaultSupplierTaxStatusTaxCodeId { get; set; }
        public int DefaultSupplierFreightTaxCodeId { get; set; }
        public string SerialNumber { get; set; }
        public bool UserSelectedReadOnly { get; set; }
        public bool ConfirmOnline { get; set; }
        public bool WarnDuplicateInvoice { get; set; }
        public bool UseTimesheets { get; set; }
        public bool IsOnlineEmail { get; set; }
        public int? DefaultSendEmailProfileId { get; set; }
        public ICompanySendEmailProfile DefaultSendEmailProfile { get; set; }
        public DateTime StartOfFinancialYear => new DateTime(LastFiscalMonth == 12 ? CurrentFiscalYear : CurrentFiscalYear - 1, LastFiscalMonth % 12 + 1, 1);

        ICurrencyFormat IUICompanySettings.LocalCurrencyFormat => new CurrencyFormat(CurrencyCode);

        ICompanySettings IUICompanySettings.BusinessObject => this;

        private class CurrencyFormat : ICurrencyFormat
        {
            public CurrencyFormat(string code)
            {
                CurrencyCode = code;
            }

            public string CurrencyCode { get; }

            /// <summary>The English name of the currency of that ISO code, or the code when it is not known.</summary>
            public string CurrencyName => System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures)
                .Select(c => new System.Globalization.RegionInfo(c.Name))
                .FirstOrDefault(r => r.ISOCurrencySymbol == CurrencyCode)?.CurrencyEnglishName ?? CurrencyCode;
        }
    }
}

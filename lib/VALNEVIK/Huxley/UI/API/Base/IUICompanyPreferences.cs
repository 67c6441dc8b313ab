using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IUICompanyPreferences
    {
        bool UseMultiCurrency2 { get; }
        bool ChangeableTransactions { get; }
        bool UseAccountantLinkCode { get; }
        bool UseLiveCurrencyRates { get; }
        bool LockPeriods { get; }
        System.DateTime? LockDate { get; }
        bool TrackCategories { get; }
        bool WarnTransactionNoJobAssigned { get; }
        bool GroupUndepositedFunds { get; }
        PreferencesUseCategoryTrackingAction RequireCategory { get; }
        bool UseMultiCurrency { get; }
        bool UseDailyAgeing { get; }
        bool UseOnlineBackupRestore { get; }
        int DaysInFirstAgePeriod { get; }
        int DaysInSecondAgePeriod { get; }
        int DaysInThirdAgePeriod { get; }
        PreferencesIdentifyMonthlyAgeingPeriodsBy IdentifyAgeByMonthNumber { get; }
        int DefaultCustomerTaxStatusTaxCodeId { get; }
        /// <summary>Whether stock may be taken below nothing on hand.</summary>
        bool AllowNegativeInventory { get; }
        bool UseTimesheets { get; }
        PreferencesUseTimesheetsAction UseTimesheetsAction { get; }
        /// <summary>The minutes in one billing unit of time.</summary>
        int TimeBillingUnitMinutes { get; }
        int DefaultCustomerFreightTaxCodeId { get; }
        int DefaultSupplierTaxStatusTaxCodeId { get; }
        int DefaultSupplierFreightTaxCodeId { get; }
        bool ConfirmOnline { get; set; }
        bool IsOnlineEmail { get; }
    }
}

/*
 * Read-only company settings for screens: the local currency format, nullable purge and last
 * backup dates, super status and backup folder name. It also has one business-day flag per
 * weekday, default sale and purchase layouts as shorts, nullable default payment method record
 * ids, and the core settings object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IUICompanySettings
    {
        ICurrencyFormat LocalCurrencyFormat { get; }
        DateTime? PurgeDate { get; }
        VALNEVIK.Huxley.API.Enums.LiveSuperServiceRegisterStatus SuperStatus { get; }
        string BackupDirName { get; }
        DateTime? LastBackupDate { get; }
        bool IsSundayBusinessDay { get; }
        bool IsMondayBusinessDay { get; }
        bool IsTuesdayBusinessDay { get; }
        bool IsWednesdayBusinessDay { get; }
        bool IsThursdayBusinessDay { get; }
        bool IsFridayBusinessDay { get; }
        bool IsSaturdayBusinessDay { get; }
        VALNEVIK.Huxley.API.Entities.ICompanySettings BusinessObject { get; }
        short DefaultSaleLayout { get; }
        short DefaultPurchaseLayout { get; }
        int? DefaultCustomerPaymentMethodRecordId { get; }
        int? DefaultSupplierPaymentMethodRecordId { get; }
    }
}

/*
 * Turns a company file's subscription state into a user choice. The public entry point splits on
 * the user's role, and each role-specific method shows a warning message box chosen by entitlement
 * status. The button pressed is mapped to a DialogResultStatus for the caller. Statuses without a
 * case open the file with no dialog. The admin and non-admin methods share the same structure and
 * differ only in the message text used for an expired subscription.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Library;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Library
{
    public class LibraryBrowserHelper
    {
        /// <summary>
        /// Contact page started by the extra action attached to the cancelled-subscription alert.
        /// </summary>
        private const string ContactUsUrl = "https://www.vendor-support.example/contact-us";

        /// <summary>
        /// Shows the entitlement alert popup
        /// </summary>
        public static DialogResultStatus ShowEntitlementAlert(IUIContext context, Guid companyFileId,
            CompanyFileSubscriptionInfo subscriptionInfo,
            IMessageBoxAlert messageBox)
        {
            // Any role other than Admin takes the non-admin path, not just one specific non-admin
            // role. Both paths receive the entitlement status and the signed day count from the
            // grace period.
            if (subscriptionInfo.UserRole != SubscriptionUserRole.Admin)
            {
                return ShowEntitlementAlertForNonAdmin(context, messageBox, subscriptionInfo.EntitlementStatus,
                    subscriptionInfo.DaysFromGracePeriod);
            }

            return ShowEntitlementAlertForAdmin(context, messageBox, subscriptionInfo.EntitlementStatus,
                subscriptionInfo.DaysFromGracePeriod);
        }

        /// <summary>
        /// Maps an admin's response to the entitlement alert. differentDays is the subscription's
        /// DaysFromGracePeriod, where zero or more means the file is still within the grace period.
        /// </summary>
        private static DialogResultStatus ShowEntitlementAlertForAdmin(IUIContext context, IMessageBoxAlert messageBox,
            EntitlementStatus status, int differentDays)
        {
            switch (status)
            {
                case EntitlementStatus.Expired:
                    // Yes becomes Subscribe and No becomes ExpiredOpenReadOnly; Cancel or any
                    // other result leaves the switch and returns Error.
                    switch (messageBox.Show(MessageBoxAlertType.Warning,
                        Languages.LibraryBrowser_EntitlementStatusExpiredAdminAlert,
                        Languages.LibraryBrowser_EntitlementStatusExpiredAlertTitle
                        , MessageBoxAlertButtons.YesNoCancel,
                        Languages.MessageBoxAlert_Subscribe,
                        Languages.MessageBoxAlert_OpenAsReadOnly,
                        Languages.MessageBoxAlert_Cancel))
                    {
                        case System.Windows.Forms.DialogResult.No:
                            return DialogResultStatus.ExpiredOpenReadOnly;
                        case System.Windows.Forms.DialogResult.Yes:
                            return DialogResultStatus.Subscribe;
                    }
                    return DialogResultStatus.Error;
                // Defaulted and arrears states share one flow, split by whether the grace period
                // has run out.
                case EntitlementStatus.InDefaulted:
                case EntitlementStatus.InArrears:
                    // For example, 3 days formats the grace-period message with 3, and 0 still
                    // counts as inside. A value of -1 goes to the outside-grace dialog below.
                    if (differentDays >= 0) //inside the grace period
                    {
                        var choice = messageBox.Show(MessageBoxAlertType.Warning,
                            String.Format(
                                Languages.
                                    LibraryBrowser_EntitlementStatusArrearsAdminAlertGracePeriod,
                                differentDays), Languages.LibraryBrowser_EntitlementStatusArrearsAlertTitle,
                            MessageBoxAlertButtons.OkCancel,
                            Languages.MessageBoxAlert_Update, null,
                            Languages.MessageBoxAlert_RemindMeLater, null, 270, 67, (Action)null);
                        // OK maps to RemindMeLater and every other result, Cancel included, maps
                        // to Open, so no choice in this dialog returns a read-only or error
                        // status.
                        return choice == System.Windows.Forms.DialogResult.OK
                            ? DialogResultStatus.RemindMeLater
                            : DialogResultStatus.Open;
                    }
                    // Past the grace period, Yes returns Update, No opens read-only, and any other
                    // result returns Error.
                    switch (
                        messageBox.Show(MessageBoxAlertType.Warning,
                            Languages.LibraryBrowser_EntitlementStatusArrearsAdminAlertOutsideGracePeriod,
                            Languages.LibraryBrowser_EntitlementStatusArrearsAlertTitle
                            , MessageBoxAlertButtons.YesNoCancel,
                            Languages.MessageBoxAlert_Update,
                            Languages.MessageBoxAlert_OpenAsReadOnly,
                            Languages.MessageBoxAlert_Close))
                    {
                        case System.Windows.Forms.DialogResult.No:
                            return DialogResultStatus.ExpiredOpenReadOnly;
                        case System.Windows.Forms.DialogResult.Yes:
                            return DialogResultStatus.Update;
                    }
                    return DialogResultStatus.Error;
                case EntitlementStatus.Cancelled:
                    {
                        // A cancelled subscription offers only read-only opening; the single
                        // action in the list starts the contact page through Process.Start.
                        var result = messageBox.Show(MessageBoxAlertType.Warning,
                            Languages.LibraryBrowser_EntitlementStatusCancelledAlert,
                            Languages.LibraryBrowser_EntitlementStatusCancelledAlertTitle,
                            MessageBoxAlertButtons.OkCancel,
                            Languages.MessageBoxAlert_OpenAsReadOnly, null,
                            Languages.MessageBoxAlert_Close, null, new List<Action> { () => Process.Start(ContactUsUrl) });
                        // OK gives ExpiredOpenReadOnly; Cancel or closing the box gives Error.
                        return result == System.Windows.Forms.DialogResult.OK
                            ? DialogResultStatus.ExpiredOpenReadOnly
                            : DialogResultStatus.Error;
                    }
                // Any status without a case here returns Open without showing a message box.
                default:
                    return DialogResultStatus.Open;
            }
        }

        /// <summary>
        /// Same mapping as the admin method. Only the expired case uses the non-admin message; the
        /// arrears, defaulted and cancelled cases show the same messages as for an admin.
        /// </summary>
        private static DialogResultStatus ShowEntitlementAlertForNonAdmin(IUIContext context, IMessageBoxAlert messageBox,
            EntitlementStatus status, int differentDays)
        {
            switch (status)
            {
                case EntitlementStatus.Expired:
                    // Non-admin expired alert: Yes returns Subscribe, No returns
                    // ExpiredOpenReadOnly, and anything else returns Error.
                    switch (messageBox.Show(MessageBoxAlertType.Warning,
                        Languages.LibraryBrowser_EntitlementStatusExpiredAlert,
                        Languages.LibraryBrowser_EntitlementStatusExpiredAlertTitle
                        , MessageBoxAlertButtons.YesNoCancel,
                        Languages.MessageBoxAlert_Subscribe,
                        Languages.MessageBoxAlert_OpenAsReadOnly,
                        Languages.MessageBoxAlert_Cancel))
                    {
                        case System.Windows.Forms.DialogResult.No:
                            return DialogResultStatus.ExpiredOpenReadOnly;
                        case System.Windows.Forms.DialogResult.Yes:
                            return DialogResultStatus.Subscribe;
                    }
                    return DialogResultStatus.Error;
                case EntitlementStatus.InDefaulted:
                case EntitlementStatus.InArrears:
                    // Zero or positive days counts as inside the grace period, as in the admin
                    // method; OK returns RemindMeLater and anything else returns Open.
                    if (differentDays >= 0) //inside the grace period
                    {
                        var choice = messageBox.Show(MessageBoxAlertType.Warning,
                            String.Format(
                                Languages.
                                    LibraryBrowser_EntitlementStatusArrearsAdminAlertGracePeriod,
                                differentDays), Languages.LibraryBrowser_EntitlementStatusArrearsAlertTitle,
                            MessageBoxAlertButtons.OkCancel,
                            Languages.MessageBoxAlert_Update, null,
                            Languages.MessageBoxAlert_RemindMeLater, null, 270, 67, (Action)null);
                        return choice == System.Windows.Forms.DialogResult.OK
                            ? DialogResultStatus.RemindMeLater
                            : DialogResultStatus.Open;
                    }
                    // Outside the grace period, Yes returns Update, No returns
                    // ExpiredOpenReadOnly, and other results return Error.
                    switch (
                        messageBox.Show(MessageBoxAlertType.Warning,
                            Languages.LibraryBrowser_EntitlementStatusArrearsAdminAlertOutsideGracePeriod,
                            Languages.LibraryBrowser_EntitlementStatusArrearsAlertTitle
                            , MessageBoxAlertButtons.YesNoCancel,
                            Languages.MessageBoxAlert_Update,
                            Languages.MessageBoxAlert_OpenAsReadOnly,
                            Languages.MessageBoxAlert_Close))
                    {
                        case System.Windows.Forms.DialogResult.No:
                            return DialogResultStatus.ExpiredOpenReadOnly;
                        case System.Windows.Forms.DialogResult.Yes:
                            return DialogResultStatus.Update;
                    }
                    return DialogResultStatus.Error;
                case EntitlementStatus.Cancelled:
                    {
                        // Cancelled subscription: OK opens read-only and anything else is Error;
                        // the attached action starts the contact page.
                        var result = messageBox.Show(MessageBoxAlertType.Warning,
                            Languages.LibraryBrowser_EntitlementStatusCancelledAlert,
                            Languages.LibraryBrowser_EntitlementStatusCancelledAlertTitle,
                            MessageBoxAlertButtons.OkCancel,
                            Languages.MessageBoxAlert_OpenAsReadOnly, null,
                            Languages.MessageBoxAlert_Close, null, new List<Action> { () => Process.Start(ContactUsUrl) });
                        return result == System.Windows.Forms.DialogResult.OK
                            ? DialogResultStatus.ExpiredOpenReadOnly
                            : DialogResultStatus.Error;
                    }
                // Unhandled statuses open the file with no dialog.
                default:
                    return DialogResultStatus.Open;
            }
        }
    }
}

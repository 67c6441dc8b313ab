/*
 * Static gatekeeping helpers that run before payroll screens open. InitializePayrollLaunchUtility
 * must store the view presenter and context first, because every other member reads those shared
 * statics. The setup check reads PayrollSetupStatus flags in a fixed order: tax table, then
 * payment method, then pay run. For a missing tax table it tries to load one for the current date
 * and, on success, checks again with that flag cleared. Each missing piece shows a message, may
 * open the matching setup view, and returns false. The employee check and the launch methods
 * likewise prompt the user or reuse an already open Process Payroll form.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Payroll
{
    using Huxley.API.Container;
    using Huxley.API.Services.Employees;
    using Huxley.API.Services.Payroll;
    using Huxley.API.Services.PayrollAU;
    using Base;
    using Helpers;
    using Model.Context;
    using Model.Helpers;
    using Presentation.API;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Forms;
    using Huxley.API;
    using Huxley.API.Entities;
    using Huxley.API.Enums;
    using Huxley.UI.API.Base;
    using Huxley.UI.API.Services;
    using Huxley.UI.Resources;
    using Huxley.UI.Utilities;

    public class PayrollLaunchUtility
    {
        /// <summary>
        /// View type that both launch methods look for among the open forms.
        /// </summary>
        public static UIViewType ProcessPayrollViewType = UIViewType.ProcessPayroll;
        private static IUIViewPresenter _viewPresenter;
        private static IUIContext _context;
        /// <summary>
        /// These key strings are method names searched for in the current stack trace by
        /// IsEmployeeCardExists, to report which screen started employee onboarding; for the IPM
        /// case, this display name is reported instead.
        /// </summary>
        private const string _ipmNotificationScreenName = "IPM Notification";
        private const string keyFunctionPayLiabilities = "staPayLiabilities_Click";
        private const string keyFunctionPayEmployee = "staPrintPaymentSummary_Click";
        private const string keyFunctionIPMNotification = "IPMNotificationBrowserControl_Navigating";

        /// <summary>
        /// Must run before any other member; until then _context and _viewPresenter are null and
        /// every other call fails.
        /// </summary>
        public static void InitializePayrollLaunchUtility(IUIViewPresenter viewPresenter, IUIContext context)
        {
            _context = context;

            _viewPresenter = viewPresenter;
        }

        /// <summary>
        /// Assumes PayrollStatus as general payroll status is original value
        /// Use this when one is not sure about the status of Pay Run as General Payroll status indicator
        /// </summary>
        /// <returns>True if setup for payroll is complete.</returns>
        public static bool IsPayrollSetupComplete()
        {
            return IsPayrollSetupComplete(true);
        }

        public static bool IsPayrollSetupComplete(bool checkGeneralPayrollInfo)
        {
            // The status is read from the context on each call, so it reflects the current company
            // state.
            return IsPayrollSetupComplete(_context.GetPayrollSetupStatus(), checkGeneralPayrollInfo);
        }

        /// <summary>
        /// Checks the status of the payroll setup for this company.
        /// The user will be shown a dialog screen with the exception message if payroll is not set up.
        /// </summary>
        /// <returns>True if setup for payroll is complete.</returns>
        public static bool IsPayrollSetupComplete(PayrollSetupStatus status, IMessageBoxAlert messageBoxAlert,
            bool checkGeneralPayrollInfo = true)
        {
            // A missing tax table is checked first; the payment method and pay run checks still
            // run once the tax table loads.
            if (status.HasFlag(PayrollSetupStatus.NoTaxTable))
            {
                ITaxTableService taxTableService = _context.CreateService<ITaxTableService>();
                // One timestamp serves both load attempts, so they target the same date.
                DateTime now = DateTime.Now;

                Exception retrieveTableException;
                // The first attempt passes true, allowing retrieval when data for the date is
                // unavailable.
                if (TryLoadTaxTableDataForDate(taxTableService, now, true, out retrieveTableException))
                {
                    // A successful load clears the tax table flag, and the payment method and pay
                    // run checks still run.
                    return IsPayrollSetupComplete(status & ~PayrollSetupStatus.NoTaxTable, messageBoxAlert, checkGeneralPayrollInfo);
                }

                // Only HuxleyServiceException codes are told apart; any other exception falls
                // through to the generic missing-tax-table message.
                HuxleyServiceException huxException = retrieveTableException as HuxleyServiceException;
                if (huxException != null)
                {
                    if (huxException.ExceptionCode == ExceptionCodes.TaxTableRetrievalFailed)
                    {
                        // After a retrieval failure, the load is tried once more with retrieval
                        // turned off; success clears the flag exactly as in the first attempt.
                        if (TryLoadTaxTableDataForDate(taxTableService, now, false, out retrieveTableException))
                        {
                            return IsPayrollSetupComplete(status & ~PayrollSetupStatus.NoTaxTable, messageBoxAlert, checkGeneralPayrollInfo);
                        }
                    }
                    else if (huxException.ExceptionCode == ExceptionCodes.CompanyNotEntitledForTaxTables)
                    {
                        // An entitlement failure ends with its own message rather than the generic
                        // one.
                        messageBoxAlert.Show(MessageBoxAlertType.Error, "Company file not entitled for tax tables.");
                        return false;
                    }
                }

                // Reached for any remaining failure, including a failed second attempt.
                messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.TaxTable_NotExists_Message);

                return false;
            }

            // The payment method check runs only once no tax table problem remains; it warns and
            // then opens the new general payroll info dialog.
            if (status.HasFlag(PayrollSetupStatus.NoPaymentMethod))
            {
                messageBoxAlert.Show(MessageBoxAlertType.Warning, Languages.GeneralPayrollInfo_WarningLoadLinkedAccounts);
                _viewPresenter.ShowUIViewDialog(UIViewType.NewGeneralPayrollInfo, EntityInfo.Empty);
                return false;
            }

            // Passing false skips only this pay run check; for example, a status of just NoPayRun
            // returns true when checkGeneralPayrollInfo is false.
            if (checkGeneralPayrollInfo && status.HasFlag(PayrollSetupStatus.NoPayRun))
            {
                messageBoxAlert.Show(MessageBoxAlertType.Warning, Languages.GeneralPayrollInfo_WarningLoadGeneralPayroll);
                _viewPresenter.ShowUIView(UIViewType.GeneralPayrollInfo, EntityInfo.Empty);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Turns any load exception into false and hands the exception to the caller, which
        /// inspects its code; on success the out value is null.
        /// </summary>
        private static bool TryLoadTaxTableDataForDate(ITaxTableService taxTableService, DateTime date, bool retrieveTaxTableDataIfUnavailable, out Exception exception)
        {
            exception = null;
            try
            {
                taxTableService.LoadTaxTableDataForDate(date, retrieveTaxTableDataIfUnavailable);
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        /// <summary>
        /// Checks the status of the payroll setup for this company.
        /// The user will be shown a dialog screen with the exception message if payroll is not set up.
        /// </summary>
        /// <returns>True if setup for payroll is complete.</returns>
        public static bool IsPayrollSetupComplete(PayrollSetupStatus status, bool checkGeneralPayrollInfo = true)
        {
            // Uses a new MessageBoxAlert, so failures are shown to the user as message boxes.
            return IsPayrollSetupComplete(status, new MessageBoxAlert(), checkGeneralPayrollInfo);
        }

        public static bool IsEmployeeCardExists()
        {
            IEnumerable<Presentation.API.PresentationEntities.ICardLookup> cardLookup;
            // When the cached lookup is available, only it is consulted; the card file service is
            // queried only when the lookup cannot be obtained.
            if (_context.TryGetLookupData(out cardLookup))
            {
                if (cardLookup.Any(c => c.Type == CardType.Individual))
                {
                    return true;
                }
            }
            else if (_context.CreateService<IPresentationCardFileService>().IsCardExistByType((short)CardType.Individual))
            {
                return true;
            }

            // The method returns false whether the user answers Yes or No; Yes only opens a way to
            // add an employee, so the caller stops either way.
            if (
                MessageBoxAlert.Show(MessageBoxAlertType.Inquery, Languages.CheckPayrollLoadedUtility_EmployeeDontExist, MessageBoxAlertButtons.YesNo) ==
                DialogResult.Yes)
            {
                if (FlareHelper.FlareEnabled)
                {
                    string source = "";
                    // The stack trace shows which handler is running; source stays empty when none
                    // of the three key names appear.
                    var stack = Environment.StackTrace;
                    if (stack.Contains(keyFunctionPayLiabilities))
                        source = Languages.Enum_SystemEntitlementId_PayLiabilities;
                    else if (stack.Contains(keyFunctionPayEmployee))
                        source = Languages.Enum_SystemEntitlementId_PrintPaymentSummaries;
                    else if (stack.Contains(keyFunctionIPMNotification))
                        source = _ipmNotificationScreenName;

                    FlareHelper.TrackOpenSelfOnboardingForm(source);
                    // The null is cast so the call binds to the overload taking a
                    // BeginNotificationRefreshMethod.
                    FlareHelper.InterceptAndShowEmployeeOnboarding((BeginNotificationRefreshMethod)null);
                }
                else
                {
                    // Opens a new, empty card preset to the Individual type.
                    _viewPresenter.ShowUIView(UIViewType.Card, new EntityInfo(null, null, EditMode.New, CardType.Individual));
                }
            }

            return false;
        }

        public static bool IsEmployeeTypeIndividualLabourHireExist()
        {
            if (!_context.CreateService<IPresentationCardFileService>().IsEmployeeTypeIndividualLabourHireExist())
            {
                MessageBoxAlert.Show(MessageBoxAlertType.Warning,
                    Languages.CheckPayrollLoadedUtility_IndividualLabourHireDontExist, MessageBoxAlertButtons.OK);
                return false;
            }

            return true;
        }

        public static IPayrollSettings GetPayrollSettings()
        {
            return _context.CreateService<IPayrollSettingsService>().GetPayrollSettings();
        }

        public static void LaunchProcessPayroll()
        {
            // Reactivates the first open form of this type instead of opening a second one.
            if (_viewPresenter.HasFormsOpen(ProcessPayrollViewType))
            {
                _viewPresenter.ReactivateFirstFormOfType(ProcessPayrollViewType);
            }
            else
            {
                _viewPresenter.ShowUIView(UIViewType.ProcessPayroll, new EntityInfo(EditMode.Edit));
            }
        }

        public static void LaunchLoadTaxTable(IMessageBoxAlert messageBoxAlert)
        {
            if (_viewPresenter.HasFormsOpen(ProcessPayrollViewType))
            {
                // While a pay run form is open, the tax table loader is not opened; the user is
                // warned and the pay run form is brought forward.
                messageBoxAlert.Show(MessageBoxAlertType.Warning, Languages.CSMDIParent_PayRunCancelMessage, MessageBoxAlertButtons.OK);
                _viewPresenter.ReactivateFirstFormOfType(ProcessPayrollViewType);
            }
            else
            {
                _viewPresenter.ShowUIView(UIViewType.LoadTaxTable, EntityInfo.Empty);
            }
        }
    }
}

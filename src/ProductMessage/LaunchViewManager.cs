/*
 * Opens a window for a given view type and builds, case by case, the entity info that window
 * needs. The payroll windows open only when their payroll checks pass. Types without their own
 * case open in View mode. The message-box helper is used only by the tax-table launch.
 */
using System;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Domain.API;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds;
using VALNEVIK.Huxley.UI.Controllers.Payroll;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
    public class LaunchViewManager : ILaunchViewManager
    {
        private readonly IUIContext _context;
        private readonly IMessageBoxAlert _messageBoxAlert;

        /// <summary>
        /// Uses a default MessageBoxAlert.
        /// </summary>
        public LaunchViewManager(IUIContext context) : this(context, new MessageBoxAlert())
        {
        }

        public LaunchViewManager(IUIContext context, IMessageBoxAlert messageBoxAlert)
        {
            _context = context;
            _messageBoxAlert = messageBoxAlert;
        }

        public void ShowUIViewWithDefaultSetup(UIViewType uiViewType, object pageTab)
        {
            // pageTab is read only in the GeneralPreferences case and ignored by every other case.
            switch (uiViewType)
            {
                case UIViewType.GeneralPreferences:
                {
                    // pageTab may be any object. Only a PreferencesTabOptions value selects a tab,
                    // and anything else, null included, opens the window without one.
                    PreferencesTabOptions? preferencesTab = null;
                    if (pageTab is PreferencesTabOptions)
                    {
                        preferencesTab = (PreferencesTabOptions)pageTab;
                    }

                    // Both forms pass InProductMessaging as the last argument, and when a tab is
                    // present it comes just before it.
                    var infoNewEdit = preferencesTab == null
                        ? new EntityInfo(GetType(), default(object), EditMode.AddNew, UIViewType.InProductMessaging)
                        : new EntityInfo(GetType(), default(object), EditMode.AddNew, preferencesTab, UIViewType.InProductMessaging);

                    // Preferences opens through ShowUIViewDialog, unlike the other cases, which
                    // use ShowUIView.
                    _context.Presenter.ShowUIViewDialog(UIViewType.GeneralPreferences, infoNewEdit);
                    break;
                }

                case UIViewType.BankFeedsLandingWindow:
                    // The bank feeds utility chooses the actual window type for the current
                    // context, so uiViewType is not used for it.
                    var bankFeedsLandingWindowType = BankFeedsNavigationUtility.GetBankFeedsWindowToLaunch(_context);
                    _context.Presenter.ShowUIView(bankFeedsLandingWindowType, EntityInfo.Empty);
                    break;

                case UIViewType.BankRulesGridview:
                {
                    var serialNumber = _context.Presenter.ActiveCompanyFile.Licence.SerialNumber;
                    // When not logged into an online file, Guid.Empty is passed instead of the
                    // data-file id.
                    var datafileId = IsLoggedIntoOnlineCompanyFile ? _context.Presenter.ActiveCompanyFile.GetDataFileGuid() : Guid.Empty;
                    var entityInfo = new EntityInfo(default(Type), default(object), EditMode.AddNew, serialNumber, datafileId, false);
                    _context.Presenter.ShowUIView(UIViewType.BankRulesGridview, entityInfo);
                    break;
                }

                case UIViewType.LoadTaxTable:
                    PayrollLaunchUtility.LaunchLoadTaxTable(_messageBoxAlert);
                    break;

                case UIViewType.SingleTimesheet:
                    // All three checks must pass. Otherwise this case returns without opening
                    // anything.
                    if (PayrollLaunchUtility.IsPayrollSetupComplete() && PayrollLaunchUtility.IsEmployeeCardExists() && PayrollLaunchUtility.IsEmployeeTypeIndividualLabourHireExist())
                    {
                        _context.Presenter.ShowUIView(UIViewType.SingleTimesheet, new EntityInfo(EditMode.AddNew));
                    }
                    break;

                // Both types open in Edit mode once payroll setup is complete.
                case UIViewType.PayCategoryGroupCostAllocation:
                case UIViewType.EmployeeExpense:
                    if (PayrollLaunchUtility.IsPayrollSetupComplete())
                    {
                        _context.Presenter.ShowUIView(uiViewType, new EntityInfo(EditMode.Edit));
                    }
                    break;

                // All four assignment variants open in View mode, and the requested variant is
                // passed through unchanged.
                case UIViewType.AccrualPayCategoryAssignmentWindow:
                case UIViewType.AccrualPayCategoryAssignmentWindowModal:
                case UIViewType.AccrualPayCategoryAssignmentWindowDialog:
                case UIViewType.AccrualPayCategoryAssignmentWindowModalDialog:
                    if (PayrollLaunchUtility.IsPayrollSetupComplete())
                    {
                        _context.Presenter.ShowUIView(uiViewType, new EntityInfo(EditMode.View));
                        
                    }
                    break;

                case UIViewType.WebBrowser:
                    // Opens with empty entity info.
                    _context.Presenter.ShowUIView(UIViewType.WebBrowser, EntityInfo.Empty);
                    break;

                default:
                    _context.Presenter.ShowUIView(uiViewType, new EntityInfo(EditMode.View));
                    break;
            }
        }

        /// <summary>
        /// False when no company file is open, so callers need not check for null first.
        /// </summary>
        public bool IsLoggedIntoOnlineCompanyFile => _context.Presenter.ActiveCompanyFile != null && _context.Presenter.ActiveCompanyFile.IsOnlineFile;
    }
}

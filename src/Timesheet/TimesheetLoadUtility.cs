/*
 * Decides whether the timesheet screen may open and, when it may not, offers a way to finish
 * setup. The view presenter and UI context live in static fields, so
 * InitializeTimesheetLoadUtility must run before IsTimesheetSetupComplete, and all callers share
 * whatever was set last. The check needs completed payroll setup, the company timesheets
 * preference and at least one employee. When a step is missing it asks a yes/no question and may
 * open employee onboarding, an employee card or preferences, but it still reports setup as
 * incomplete.
 */
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.ProductProfile;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using System;
using System.Linq;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using DialogResult = System.Windows.Forms.DialogResult;

namespace VALNEVIK.Huxley.UI.Controllers.Timesheet
{
    public class TimesheetLoadUtility
    {
        /// <summary>
        /// Set by InitializeTimesheetLoadUtility and shared by every caller.
        /// </summary>
        private static IUIViewPresenter _viewPresenter;
        private static IUIContext _context;
        /// <summary>
        /// Screen name passed to onboarding tracking.
        /// </summary>
        private const string _currentScreen = "Enter Timesheet";

        public static void InitializeTimesheetLoadUtility(IUIViewPresenter viewPresenter, IUIContext context)
        {
            _context = context;
            _viewPresenter = viewPresenter;
        }

        /// <summary>
        /// Returns true only when all three checks pass. Every prompt path returns false, even when
        /// the user answers yes and a form opens.
        /// </summary>
        public static bool IsTimesheetSetupComplete()
        {
            var isSetupComplete = false;
            // Check Payroll first.
            if (PayrollLaunchUtility.IsPayrollSetupComplete())
            {
                // Check UseTimesheet
                var companyPrefService = _context.CreateService<ICompanyPreferencesService>();
                var userTimesheet = ((IIntCompanyPreferences)companyPrefService.GetPreferences()).UseTimesheets;
                
                if (userTimesheet)
                {
                    if (HasEmployees()) isSetupComplete = true;
                    // If no employee, prompt if user wants to be redirected to Employee Onboarding,
                    // Yes - 1.Open Employee card in edit mode 2. Select New Employee
                    // No - do nothing
                    else if (MessageBoxAlert.Show(MessageBoxAlertType.Question, Languages.EnterTimesheet_AddEmployee,
                             MessageBoxAlertButtons.YesNo) == DialogResult.Yes)
                    {
                        // Opens a new employee card in add/edit mode when onboarding is not used.
                        var editInfo = new EntityInfo(typeof(UICard), null, EditMode.AddEdit,
                            CardType.Employee);
                        // When the onboarding flag is on, tracking and employee onboarding replace
                        // the employee card.
                        if (FlareHelper.FlareEnabled)
                        {
                            FlareHelper.TrackOpenSelfOnboardingForm(_currentScreen);
                            FlareHelper.InterceptAndShowEmployeeOnboarding((BeginNotificationRefreshMethod)null);
                        }
                        else
                        {
                            _viewPresenter.ShowUIView(UIViewType.UICardFacilityEmployee, editInfo);
                        }
                    }
                }
                else
                {
                    // If not enabled, prompt if user wants to be redirected to Preferences -> Timesheets,
                    // Yes - open Prferences form
                    // No - do nothing.
                    if (MessageBoxAlert.Show(MessageBoxAlertType.Question, Languages.EnterTimesheet_EnableWarning,
                             MessageBoxAlertButtons.YesNo) == DialogResult.Yes)
                    {
                        // Opens the preferences dialog on its company tab.
                        var editInfo = new EntityInfo(null, null, EditMode.View,
                            PreferencesTabOptions.Company);
                        _viewPresenter.ShowUIViewDialog(UIViewType.PreferencesUIForm, editInfo);
                    }
                }
            }

            return isSetupComplete;
        }

        /// <summary>
        /// True when the card service returns at least one employee.
        /// </summary>
        private static bool HasEmployees()
        {
            var cardService = _context.CreateService<ICardService>();
            var employees = cardService.GetAllEmployees();
            
            return employees.Count() > 0;
        }
    }
}

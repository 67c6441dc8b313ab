using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.UI.Controllers.Payroll;
using VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// What the online services' screens' own views did to reach them: reporting the pays of a
    /// payment date asks the date where the screen was opened on none; a recorded pay of a file
    /// that reports its pays reads its pay run's reporting status and takes the pay run's
    /// declaration; the single touch payroll landing screen launches the payroll reporting portal,
    /// which registers the file, or opens the readiness check's list of what to put right; a super batch awaiting authorisation is authorised on its dialog (sign in,
    /// then the code sent); the online sign-in dialog signs in with the name and password typed and answers
    /// the sign-in; a recorded electronic payment is sent to the online payments service, which
    /// answers with the payment's page; the in tray deletes the document chosen by its id; a
    /// check-out whose local copy's name is taken answers the other name typed.
    /// </summary>
    public partial class GenericView
    {
        /// <summary>The actions that work on the payment date their screen is opened on (its first parameter).</summary>
        private static readonly Dictionary<Type, string> DateParameterActions = new Dictionary<Type, string>
        {
            { typeof(SingleTouchPayrollController), nameof(SingleTouchPayrollController.SendToStp) },
        };

        /// <summary>The screen a readiness list's payroll category row opens, by the category list that keeps its kind.</summary>
        private static readonly Dictionary<string, UIViewType> ReadinessCategoryScreens = new Dictionary<string, UIViewType>
        {
            { "Wages", UIViewType.HourlyWagesPayrollCategory }, { "Deductions", UIViewType.DeductionPayrollCategoryDetail }, { "Taxes", UIViewType.TaxesPayrollCategoryDetail }, { "Superannuation", UIViewType.SuperannuationPayrollCategoryDetail },
        };

        /// <summary>Lists whose controller deletes a row by its own method in place of DeleteItem: the in tray's documents, by their id.</summary>
        private static readonly Dictionary<Type, Action<IController, IUIObject>> RowDeletes = new Dictionary<Type, Action<IController, IUIObject>>
        {
            { typeof(UI.Controllers.InTray.InTrayController), (list, row) => ((UI.Controllers.InTray.InTrayController)list).DeleteDocument(((UI.Model.Facades.InTray.UIDocument)row).DocumentId) },
        };

        /// <summary>Whether the action can go on: one that works on a payment date has it, asked on the transaction date screen when the screen was opened on none.</summary>
        private bool HasDateParameter(MethodInfo method)
        {
            if (!DateParameterActions.TryGetValue(Controller.GetType(), out var action) || action != method.Name || Controller.EntInfo.GetParameter(0) is DateTime)
            {
                return true;
            }
            var date = AskDate();
            if (date != null)
            {
                Controller.EntInfo.Parameters = new object[] { date.Value };
            }
            return date != null;
        }

        private void AddOnlineButtons(FlowLayoutPanel buttons)
        {
            if (Controller is UI.Controllers.Sync.DuplicateSyncFileController duplicate)
            {
                // A check-out whose local copy's name is taken asks another: the name proposed, typed over, is the answer.
                _propertyGrid.SelectedObject = duplicate.Model;
                AddButton(buttons, "OK", () => { Answer(duplicate.Model.ProposedFileName); Close(); });
            }
            if (Controller is PayEmployeeController cheque && Controller.EntInfo?.Id != null && cheque.IsStpEnabled)
            {
                var status = new Label { AutoSize = true, Name = "StpPayRunStatus" };
                AddButton(buttons, "Reporting Status", () => Perform(() => status.Text = cheque.GetStpPayRunStatus(cheque.GetAuthToken(), true).ToString()));
                buttons.Controls.Add(status);
                var declarer = new TextBox { Name = "DeclarerName", Width = 160 };
                var role = new TextBox { Name = "UserRole", Width = 120 };
                buttons.Controls.AddRange(new Control[] { new Label { Text = "Declarer Name", AutoSize = true }, declarer, new Label { Text = "Role", AutoSize = true }, role });
                AddButton(buttons, "Declare", () => Perform(() =>
                {
                    var results = cheque.DeclareStpPayRun(declarer.Text, role.Text).ToList();
                    if (results.Any())
                    {
                        throw new HuxleyValidationException(results);
                    }
                    status.Text = cheque.GetStpPayRunStatus(cheque.GetAuthToken(), true).ToString();
                }));
            }
            if (Controller is SingleTouchPayrollLandingController landing)
            {
                // The payroll reporting portal opens once the landing screen's check passes; its stand-in signs the file up for the user signed in online and answers whether it did.
                AddButton(buttons, "Launch Payroll Reporting Portal", () => Perform(() =>
                {
                    if (landing.CanLaunchPayrollReportingPortal())
                    {
                        landing.ProcessStpOnboardingResult(Services.Entities.SingleTouchPayrollReportingServer.SignUp(landing.GetAuthToken(), ((UI.Model.Facades.Common.UIContext)landing.Context).Database.Id));
                        RefreshData();
                    }
                }));
            }
            if (Controller is SingleTouchPayrollReadinessCheckController readiness)
            {
                // The readiness check lists what to put right as its screen opens, and again by Rerun Check; with nothing left the user is told so and the screen closes.
                Shown += (sender, e) => Perform(() => { if (readiness.PerformReadinessCheckAndReturnIfFormShouldClose(false)) Close(); });
                AddButton(buttons, "Rerun Check", () => Perform(() => { if (readiness.PerformReadinessCheckAndReturnIfFormShouldClose(true)) Close(); }));
                // A payroll category's row opens the category on its screen (a super category's as its summary gives its kind and basis), where its reporting category is chosen; once recorded, the check runs again.
                Action openCategory = () =>
                {
                    if (SelectedItem is UI.Model.Facades.Payroll.ProcessPayroll.ARLive.UIStpPayrollCategoryReadinessSummary row)
                    {
                        var super = row.PayrollCategoryGroupType == "Superannuation" ? readiness.GetUISuperannuationPayrollCategorySummaryById(row.Id.ToString()) : null;
                        var entityInfo = super == null ? new EntityInfo(null, row.Id, EditMode.Edit) : new EntityInfo(RowKinds[super.Type], row.Id, EditMode.Edit, super.ContributionBasis);
                        Controller.Context.Presenter.ShowUIView(ReadinessCategoryScreens[row.PayrollCategoryGroupType], entityInfo, args => Perform(() => { if (readiness.PerformReadinessCheckAndReturnIfFormShouldClose(true)) Close(); }));
                    }
                };
                AddButton(buttons, "Open", () => Perform(openCategory));
                _grid.CellDoubleClick += (sender, e) => Perform(openCategory);
            }
            if (Controller is UI.Controllers.Payroll.ARLive.PaySuperannuationController super && super.PaymentStatus.IsPendingAuthorisation)
            {
                // A batch sent to the clearing house and awaiting authorisation is authorised on its authorisation dialog.
                AddButton(buttons, "Authorise Payment", () => Perform(() => { super.AuthorisePayment(); RefreshData(); }));
            }
            if (Controller is UI.Controllers.Authorisation.ARLive.AuthorisePaymentController authorise)
            {
                // Signed in, the user is sent a code; the code typed authorises the payment.
                AddButton(buttons, "Sign In", () => Perform(() => authorise.AuthenticateUser()));
                AddButton(buttons, "Authorise", () => Perform(() =>
                {
                    if (authorise.Authorise())
                    {
                        Answer(DataRecord);
                        Close();
                    }
                }));
            }
            if (Controller is OAuthLoginController login)
            {
                AddButton(buttons, "Sign In", () => Perform(() =>
                {
                    if (login.ProcessCredentials(e => { _alert.Show(UI.Utilities.MessageBoxAlertType.Warning, e.Message, Text); return true; }))
                    {
                        Answer(login.FormReturnValue);
                        Close();
                    }
                }));
            }
            if (Controller is UI.Controllers.Banking.PrepareElectronicPaymentsController electronic && DataRecord is UI.Model.Facades.Events.UICashPaymentEvent sent && !sent.IsNew && electronic.PurplePayAvailable())
            {
                var page = new LinkLabel { AutoSize = true, Name = "OnlinePaymentPage" };
                var response = default(API.Services.Banking.PurplePayResponse);
                page.LinkClicked += (sender, e) => Perform(() => UI.Controllers.Banking.PrepareElectronicPaymentsController.NavigateViaBrowser(response));
                AddButton(buttons, "Send Online", () => Perform(() =>
                {
                    // The payment goes as the user signed in online, who is asked to sign in first.
                    new IdamAuthenticator(Utilities.IdamClient.Instance, electronic.Context).LogIn(new UI.API.Base.CompanyFileInformation { CompanyFileName = electronic.Context.Company.CompanyName });
                    response = electronic.OnlineProcess(sent.BusinessObject, electronic.BankProcessingDate == default(DateTime) ? sent.BusinessObject.DateOccurred : electronic.BankProcessingDate, DateTime.Today);
                    page.Text = response.StatusCode + " " + response.Url;
                }));
                buttons.Controls.Add(page);
            }
        }
    }
}

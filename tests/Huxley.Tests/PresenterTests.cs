using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Utilities;
using Xunit;

namespace Huxley.Tests
{
    public class PresenterTests
    {
        /// <summary>Screens that open on what a file made by New Company File has and the test's bare file lacks: payroll set up, a linked bank account.</summary>
        private static readonly UIViewType[] NeedFileSetup = { UIViewType.ProcessPayroll, UIViewType.PurchaseReceiveItemsView, UIViewType.SaleOrderView, UIViewType.ReceivePayment };

        /// <summary>Dialogs a screen opens while it starts are answered as cancelled instead of shown.</summary>
        private sealed class CancellingPresenter : UIViewPresenter
        {
            public CancellingPresenter(Form mainWindow) : base(mainWindow, UIContextFactory.Create)
            {
            }

            public override object ShowUIViewDialog(UIViewType viewType, EntityInfo entityInfo, object owner, BeginNotificationRefreshMethod refreshMethod) => DialogResult.Cancel;
        }

        internal sealed class RecordingAlert : IMessageBoxAlert
        {
            public List<string> Messages { get; } = new List<string>();

            public DialogResult Show(MessageBoxAlertType type, string message, string title = null, MessageBoxAlertButtons buttons = MessageBoxAlertButtons.OK,
                string button1Text = null, string button2Text = null, string button3Text = null, string linkText = null, int linkX = 0, int linkY = 0, Action linkAction = null) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
                string button1Text, string button2Text, string button3Text, string linkText, int linkX, int linkY, string linkUrl) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
                string helpTopic, string okText, string cancelText, IWin32Window owner, object options = null) => Record(message);

            public DialogResult ShowErrorMessage(string message) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, MessageBoxAlertButtons buttons) => Record(message);

            public DialogResult Show(string caption, string message, MessageBoxAlertButtons buttons, MessageBoxAlertType type) => Record(message);

            private DialogResult Record(string message)
            {
                Messages.Add(message);
                return DialogResult.Cancel;
            }
        }

        [Fact]
        public void EveryMappedViewTypeOpensItsScreenOnANewCompanyFile()
        {
            OpenEachMappedScreen((viewType, controller, failures) => { });
        }

        /// <summary>A list screen opened on a new file loads its list (an empty one) without an error, which its view would only show as an empty list.</summary>
        [Fact]
        public void EveryMappedListScreenLoadsItsListOnANewCompanyFile()
        {
            OpenEachMappedScreen((viewType, controller, failures) =>
            {
                var load = controller.GetType().GetMethod("GetDataObjectList", BindingFlags.Instance | BindingFlags.NonPublic);
                if (load == null || load.DeclaringType.Namespace == "VALNEVIK.Huxley.UI.Controllers.Base")
                {
                    return;
                }
                // A list the screen loads in the background is waited for, so the two loads don't read the file at once.
                FieldInfo worker = null;
                for (var type = controller.GetType(); type != null && worker == null; type = type.BaseType)
                {
                    worker = type.GetField("_backGroundWorker", BindingFlags.Instance | BindingFlags.NonPublic);
                }
                for (var waited = 0; (worker?.GetValue(controller) as BackgroundWorker)?.IsBusy == true && waited < 200; waited++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                try
                {
                    (load.Invoke(controller, null) as IEnumerable)?.Cast<object>().ToList();
                }
                catch (TargetInvocationException ex)
                {
                    failures.Add(viewType + ": list failed to load: " + ex.InnerException);
                }
            });
        }

        /// <summary>Opens each mapped screen that needs no parameters through the presenter on a new file, checks it, and fails with what did not open or failed the check.</summary>
        private static void OpenEachMappedScreen(Action<UIViewType, IController, List<string>> check)
        {
            var folder = Path.Combine(Path.GetTempPath(), "huxley-" + Guid.NewGuid().ToString("N"));
            var failures = new List<string>();
            var current = UIViewType.None;
            // A modal box a screen shows itself is closed and counted as a failure, so the test fails rather than waits.
            var guard = new Timer { Interval = 3000 };
            guard.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    failures.Add(current + ": showed \"" + form.Text + "\"");
                    form.Close();
                }
            };
            using (var window = new MainWindow())
            {
                var presenter = new CancellingPresenter(window);
                var alerts = new RecordingAlert();
                window.Presenter = presenter;
                presenter.SetApplication(new UIApplication());
                presenter.MessageBoxAlert = alerts;
                presenter.SetActiveCompanyFile(CompanyFileDatabase.Create(Path.Combine(folder, "Company.hux")));
                // Screens open for the new file's Administrator, signed in as on the Login screen.
                ((UserLoginContext)UIContextFactory.Create(presenter, UIViewType.UserLogin)).Login("Administrator", string.Empty);
                guard.Start();
                foreach (var viewType in UIViewPresenter.ViewTypes.Where(v => UIViewPresenter.GetControllerType(v) != null && !UIViewPresenter.OpenedFromParent.ContainsKey(v) && !NeedFileSetup.Contains(v)).OrderBy(v => v.ToString()))
                {
                    current = viewType;
                    alerts.Messages.Clear();
                    presenter.ShowUIView(viewType, EntityInfo.Empty);
                    // A screen that holds others (enter sales) opens the one that it holds.
                    var form = presenter.GetOpenFormOfType(viewType) ?? window.MdiChildren.LastOrDefault();
                    var controller = (form as GenericView)?.Controller ?? (form as LoadTaxTablesView)?.Controller;
                    if (controller == null || !controller.IsInitialised)
                    {
                        failures.Add(viewType + ": did not open" + string.Concat(alerts.Messages.Select(m => "; " + m)));
                    }
                    else
                    {
                        check(viewType, controller, failures);
                    }
                    presenter.HideConfirmationMessageOnOpenWindows();
                    presenter.CloseAllFormsExcept();
                }
                guard.Dispose();
                presenter.SetActiveCompanyFile(null);
            }
            Directory.Delete(folder, true);
            Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));
        }
    }
}

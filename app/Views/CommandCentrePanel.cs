using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.CommandCentre;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// The Command Centre: a tab for each area of the books with a button for each of its screens,
    /// opened through the presenter, and the tiles the controller counts.
    /// </summary>
    public class CommandCentrePanel : Panel
    {
        private static readonly (CommandCentreTabType Tab, string[] Screens)[] Areas =
        {
            (CommandCentreTabType.Accounts, new[] { "AccountList", "RecordJournal", "TransactionJournal", "TaxCodeList", "JobList", "CategoryList", "CurrencyList" }),
            (CommandCentreTabType.Banking, new[] { "SpendMoney", "ReceiveMoney", "TransferMoney", "BankRegister", "BankDeposit", "Reconcile", "BankFeeds", "PrintAdvicesEmail", "TabPrepareElectronicPayments" }),
            (CommandCentreTabType.Sales, new[] { "SaleInvoice", "ReceivePayment", "SalesRegister", "ToDoList" }),
            (CommandCentreTabType.TimeBilling, new[] { "ActivityList", "ActivityLog", "Activity" }),
            (CommandCentreTabType.Purchases, new[] { "PurchaseBill", "PayBill", "PurchaseRegister", "ToDoList" }),
            (CommandCentreTabType.Payroll, new[] { "ProcessPayroll", "PaySuperannuation", "ManagePayments", "PayrollCategoryList" }),
            (CommandCentreTabType.Inventory, new[] { "ItemList", "LocationList", "InventoryAdjustment", "BuildAssemblies", "ItemsRegister" }),
            (CommandCentreTabType.CardFile, new[] { "CardList", "Card", "ContactLog", "ToDoList" }),
        };

        /// <summary>The entitlement a user's roles must grant for the area's buttons to open its screens.</summary>
        private static readonly Dictionary<CommandCentreTabType, SystemEntitlementId> AreaEntitlements = new Dictionary<CommandCentreTabType, SystemEntitlementId>
        {
            { CommandCentreTabType.Sales, SystemEntitlementId.CanViewSales }, { CommandCentreTabType.Purchases, SystemEntitlementId.CanAccessPurchases },
            { CommandCentreTabType.Payroll, SystemEntitlementId.CanAccessPayroll }, { CommandCentreTabType.TimeBilling, SystemEntitlementId.CanAccessTimeBilling },
        };

        /// <summary>The screens that enter a record open on a new one.</summary>
        private static readonly string[] NewRecordScreens = { "SpendMoney", "ReceiveMoney", "TransferMoney", "RecordJournal", "SaleInvoice", "ReceivePayment", "PurchaseBill", "PayBill", "Activity", "Card", "InventoryAdjustment", "PaySuperannuation", "TabPrepareElectronicPayments", "BankDeposit" };

        /// <summary>The screens the Command Centre opens through src's launcher of them (Process Payroll: its setup checks, or the pay run already open).</summary>
        private static readonly Dictionary<string, Action> Launchers = new Dictionary<string, Action>
        {
            { "ProcessPayroll", UI.Controllers.Payroll.PayrollLaunchUtility.LaunchProcessPayroll },
        };

        private readonly CommandCentreController _controller;

        public CommandCentrePanel(CommandCentreController controller)
        {
            _controller = controller;
            Dock = DockStyle.Fill;
            var tabs = new TabControl { Dock = DockStyle.Fill };
            foreach (var area in Areas)
            {
                var page = new TabPage(SplitWords(area.Tab.ToString())) { Tag = area.Tab };
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding(12) };
                foreach (var name in area.Screens)
                {
                    if (Enum.TryParse(name, out UIViewType viewType))
                    {
                        var button = new Button { Text = SplitWords(name), Width = 160, Height = 48, Name = name, Enabled = UIViewPresenter.GetControllerType(viewType) != null && IsPermitted(area.Tab) };
                        button.Click += (s, e) => { if (Launchers.TryGetValue(name, out var launch)) launch(); else _controller.Context.Presenter.ShowUIView(viewType, NewRecordScreens.Contains(name) ? new EntityInfo(EditMode.New) : EntityInfo.Empty); };
                        buttons.Controls.Add(button);
                    }
                }
                page.Controls.Add(buttons);
                tabs.TabPages.Add(page);
            }
            var tabType = controller.EntInfo?.GetParameter<CommandCentreTabType>(0) ?? CommandCentreTabType.Unknown;
            tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().FirstOrDefault(p => Equals(p.Tag, tabType)) ?? tabs.TabPages[0];
            var tiles = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(8) };
            AddTile(tiles, "Overdue invoices", controller.GetNumberOfOverdueInvoices);
            AddTile(tiles, "Overdue bills", controller.GetOverdueBills);
            AddTile(tiles, "In Tray documents", controller.GetInTrayDocumentCount);
            Controls.Add(tabs);
            Controls.Add(tiles);
        }

        /// <summary>A tile loads once it is on the screen and shows its count when loaded (a count told before that was lost); nothing to count shows as none.</summary>
        private void AddTile(FlowLayoutPanel tiles, string caption, Func<Task<object>> load)
        {
            var label = new Label { AutoSize = true, Margin = new Padding(8), Text = caption + ": ..." };
            tiles.Controls.Add(label);
            label.HandleCreated += (s, e) => load().ContinueWith(t =>
            {
                var text = caption + ": " + (t.IsFaulted ? "unavailable" : t.Result?.ToString() ?? "none");
                if (!label.IsDisposed)
                {
                    label.BeginInvoke((Action)(() => label.Text = text));
                }
            });
        }

        /// <summary>An area its entitlement guards is open to the signed-in user whose roles grant it (with nobody signed in, nothing is checked).</summary>
        private bool IsPermitted(CommandCentreTabType area)
        {
            return IsPermitted(_controller, area);
        }

        private static bool IsPermitted(CommandCentreController controller, CommandCentreTabType area)
        {
            return !AreaEntitlements.TryGetValue(area, out var entitlement) || controller.Context.CurrentUser == null || controller.HasPermission(entitlement);
        }

        /// <summary>A screen the Command Centre offers only in areas the signed-in user's roles deny is refused to that user wherever it is opened from (the Screens menu).</summary>
        public static bool IsDenied(UIViewType viewType, UIViewPresenter presenter)
        {
            var areas = Areas.Where(a => a.Screens.Contains(viewType.ToString())).ToList();
            if (presenter.SignInContext?.CurrentUser == null || areas.Count == 0)
            {
                return false;
            }
            var context = presenter.GetNewContext(UIViewType.CommandCentre);
            using (context as IDisposable)
            using (var controller = new CommandCentreController())
            {
                controller.InitializeController(context);
                return areas.All(a => !IsPermitted(controller, a.Tab));
            }
        }

        private static string SplitWords(string name)
        {
            return Regex.Replace(name, "(?<=[a-z])(?=[A-Z])", " ");
        }
    }
}

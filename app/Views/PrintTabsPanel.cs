using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// The print screens that hold their printing and e-mail screens as tabs: each tab is its own
    /// screen (its rows and actions) over a session of its own view type, made when the tab is first shown.
    /// </summary>
    public class PrintTabsPanel : Panel
    {
        /// <summary>The tabs of each holding print screen; the receipts show their to-be-emailed tab only where their controller says so.</summary>
        public static readonly Dictionary<Type, Func<IController, UIViewType[]>> Tabs = new Dictionary<Type, Func<IController, UIViewType[]>>
        {
            { typeof(PrintInvoicesController), c => new[] { UIViewType.PrintInvoicesPrinting, UIViewType.PrintInvoicesEmail } },
            { typeof(PrintStatementsController), c => new[] { UIViewType.PrintStatementsPrinting, UIViewType.PrintStatementsEmail } },
            { typeof(UI.Controllers.Banking.PrintAdvicesController), c => new[] { UIViewType.PrintAdvicesPrinting, UIViewType.PrintAdvicesEmail } },
            { typeof(UI.Controllers.SalesAndPurchases.PrintPurchasesController), c => new[] { UIViewType.PrintPurchasesPrinting, UIViewType.PrintPurchasesEmail } },
            { typeof(PrintReceiptsController), c => ((PrintReceiptsController)c).ShouldShowToBeEmailedTab() ? new[] { UIViewType.PrintReceiptsPrinting, UIViewType.PrintReceiptsEmail } : new[] { UIViewType.PrintReceiptsPrinting } },
        };

        public PrintTabsPanel(IController container, IMessageBoxAlert alert)
        {
            Dock = DockStyle.Fill;
            var tabs = new TabControl { Dock = DockStyle.Fill, Name = "Tabs" };
            foreach (var viewType in Tabs[container.GetType()](container))
            {
                tabs.TabPages.Add(new TabPage(Regex.Replace(viewType.ToString(), "(?<=[a-z])(?=[A-Z])", " ")) { Tag = viewType });
            }
            tabs.SelectedIndexChanged += (s, e) => Show(container, alert, tabs.SelectedTab);
            Controls.Add(tabs);
            Show(container, alert, tabs.SelectedTab);
        }

        /// <summary>The tab's screen, made the first time it is shown, with the session the presenter gives its view type.</summary>
        private static void Show(IController container, IMessageBoxAlert alert, TabPage page)
        {
            if (page.Controls.Count > 0)
            {
                return;
            }
            var viewType = (UIViewType)page.Tag;
            var controllerType = UIViewPresenter.GetControllerType(viewType);
            var controller = (IController)Activator.CreateInstance(controllerType);
            controller.InitializeController(UIContextFactory.ForController(container.Context.Presenter.GetNewContext(viewType), controllerType), EntityInfo.Empty);
            var view = new GenericView(viewType, controller, null, false, alert) { TopLevel = false, FormBorderStyle = FormBorderStyle.None, Dock = DockStyle.Fill };
            page.Controls.Add(view);
            view.Show();
        }
    }
}

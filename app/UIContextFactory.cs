/*
 * Builds the context each screen gets when the presenter opens it. Create always makes a plain
 * session over the active company file first, carrying the signed-in user and the view type. It
 * then returns that session or wraps it in the narrower context some view types need. The Login
 * screens' context is also stored on the presenter as its sign-in context, which every later
 * session reads its user from. ForController then lets a controller's declared Context property
 * type pick a wrapper over that session by reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.App
{
    /// <summary>Makes the session of each screen over the active company file, signed in as the user who signed in on the Login screen; some screens have a session of their own kind.</summary>
    public static class UIContextFactory
    {
        /// <summary>
        /// Called through the presenter's GetNewContext with the presenter itself; the presenter's
        /// main context asks for CSMDIParent, which falls to the default case and gets the plain
        /// session.
        /// </summary>
        public static IUIContext Create(UIViewPresenter presenter, UIViewType viewType)
        {
            // Null when no file is active or when the active file is not a CompanyFileDatabase;
            // every context below is made over this value as it is.
            var database = presenter.ActiveCompanyFile as CompanyFileDatabase;
            // CurrentUser is whoever the current sign-in context holds. Before a Login screen's
            // context exists, or after the presenter clears it on a change of file, the session
            // has no user.
            var session = new UIContext(database, presenter) { CurrentUser = presenter.SignInContext?.CurrentUser, LinkedView = viewType };
            switch (viewType)
            {
                // The new company file screen gets a context built directly over the database and
                // presenter, not over the session, so it carries neither the signed-in user nor
                // LinkedView.
                case UIViewType.NewCompanyFile:
                    return new NewCompanyFileContext(database, presenter);
                case UIViewType.CommandCentre:
                    return new CommandCenterContext(session);
                case UIViewType.GeneralPreferences:
                case UIViewType.Preferences:
                case UIViewType.PreferencesUIForm:
                    return new PreferencesContext(session);
                case UIViewType.Login:
                case UIViewType.UserLogin:
                    // The assignment also replaces the presenter's SignInContext, so each Login or
                    // UserLogin screen signs in on a fresh context, and sessions made after it
                    // take that context's CurrentUser.
                    return presenter.SignInContext = new UserLoginContext(session);
                case UIViewType.ToDoList: return new ToDoListContext(session);
                case UIViewType.ESAPreferences: return new ESASalesContext(session);
                // The to-do list's tab screens all share the to-do list's context type.
                case UIViewType.AccountsPayableList: return new ToDoListContext(session);
                case UIViewType.AccountsReceivableList: return new ToDoListContext(session);
                case UIViewType.ExpiringDiscountsList: return new ToDoListContext(session);
                case UIViewType.SaleOrdersList: return new ToDoListContext(session);
                case UIViewType.PurchaseOrdersList: return new ToDoListContext(session);
                case UIViewType.StockAlertsList: return new ToDoListContext(session);
                // Purchase screens share one context type and are told apart by the FormType set
                // on it; sales screens further down do the same with SaleFormType.
                case UIViewType.PurchaseBillView: return new EnterPurchaseContext(session) { FormType = UI.API.Enums.EnterPurchasesFormType.Bill };
                case UIViewType.Purchases_EnterNewQuote: return new EnterPurchaseContext(session) { FormType = UI.API.Enums.EnterPurchasesFormType.Quote };
                case UIViewType.PrintPurchasesEmail: return new PrintPurchasesEmailContext(session);
                case UIViewType.PrintPurchasesPrinting: return new PrintPurchasesContext(session);
                // The e-mail variant of the receipts screen gets the receipt context with
                // IsPrintReceiptContext turned off.
                case UIViewType.PrintReceiptsEmail: return new PrintReceiptContext(session) { IsPrintReceiptContext = false };
                case UIViewType.PrintPurchasesAdvancedFilters: return new PrintPurchasesContext(session);
                case UIViewType.PrintInvoicesAdvancedFilters: return new PrintInvoicesContext(session);
                case UIViewType.PostLoginContext: return new PostLoginContext(session);
                case UIViewType.PurchaseRegister: return new PurchaseRegisterContext(session);
                case UIViewType.PurchaseOrder: return new EnterPurchaseContext(session) { FormType = UI.API.Enums.EnterPurchasesFormType.Order };
                // PurchaseBill sets no FormType here, unlike PurchaseBillView, which names Bill.
                case UIViewType.PurchaseBill: return new EnterPurchaseContext(session);
                case UIViewType.PurchaseReceiveItemsView: return new EnterPurchaseContext(session) { FormType = UI.API.Enums.EnterPurchasesFormType.ReceiveItem };
                case UIViewType.ActivityHistory: return new ActivityDetailContext(session);
                case UIViewType.ItemLocationSummary: return new ItemContext(session);
                case UIViewType.ContactLog: return new ContactLogListContext(session);
                case UIViewType.SalesRegister: return new SalesRegisterContext(session);
                case UIViewType.EmailAssistant: return new CompanySendEmailProfileContext(session);
                case UIViewType.ApplySaleReturn: return new ApplyToSaleContext(session);
                case UIViewType.SaleInvoiceView: return new EnterSaleContext(session) { SaleFormType = UI.API.Enums.EnterSalesFormType.SaleInvoice };
                case UIViewType.SaleOrderView: return new EnterSaleContext(session) { SaleFormType = UI.API.Enums.EnterSalesFormType.SaleOrder };
                case UIViewType.SaleQuoteView: return new EnterSaleContext(session) { SaleFormType = UI.API.Enums.EnterSalesFormType.SaleQuote };
                // Every other view type, including the main window's CSMDIParent, works on the
                // plain session.
                default:
                    return session;
            }
        }

        /// <summary>
        /// A screen whose controller reads its context as a screen context of its own (a "Context"
        /// property of a narrower type) gets that context, made over the session; others the session.
        /// </summary>
        public static IUIContext ForController(IUIContext session, Type controllerType)
        {
            // Walks from the controller's own class up through its base classes. DeclaredOnly
            // makes each step see only the properties that class declares itself, so the first
            // declaration of Context that asks for a narrower type than the session decides.
            for (var type = controllerType; type != null; type = type.BaseType)
            {
                var property = type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).FirstOrDefault(p => p.Name == "Context");
                var wanted = property?.PropertyType;
                // Moves on to the base class when this class declares no Context, declares it as
                // plain IUIContext or as a type that is not a context, or when the session already
                // is of the wanted type and needs no wrapper.
                if (wanted == null || wanted == typeof(IUIContext) || !typeof(IUIContext).IsAssignableFrom(wanted) || wanted.IsInstanceOfType(session))
                {
                    continue;
                }
                // The screen's own context (named after its controller) comes first among those that fit.
                var contextType = typeof(UIContext).Assembly.GetTypes()
                    .Where(t => !t.IsAbstract && wanted.IsAssignableFrom(t) && t.GetConstructor(new[] { typeof(IUIContext) }) != null)
                    .OrderBy(t => t.Name == controllerType.Name.Replace("Controller", "Context") ? 0 : 1)
                    .FirstOrDefault();
                // Candidates are concrete types in the UIContext assembly that implement the
                // wanted type and have a constructor taking one IUIContext. For a
                // PurchaseRegisterController, a fitting type named PurchaseRegisterContext sorts
                // first, and OrderBy keeps the others in assembly order. With none found, the
                // session is returned as it is, even though it is not of the wanted type.
                return contextType == null ? session : (IUIContext)Activator.CreateInstance(contextType, session);
            }
            // Reached when no class in the chain asks for a narrower context than the session,
            // including a controller with no Context property at all.
            return session;
        }
    }
}

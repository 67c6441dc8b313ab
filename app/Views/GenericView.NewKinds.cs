using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Cards;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// A new record of the kind chosen: a list's New makes one of the kind the list shows, and a new
    /// record's Kind makes one of the kind picked, as src's screens read the kind (the enter sales and
    /// purchases screens' form type and a card's type, each in the first parameter of a new record).
    /// </summary>
    public partial class GenericView
    {
        /// <summary>The kind each new sale, purchase or card screen makes, of the kinds src offers (GetSaleTypes that have a screen, GetEnterPurchasesFormTypeList, the card types).</summary>
        private static readonly Dictionary<UIViewType, object[]> RecordKinds = new Dictionary<UIViewType, object[]>
        {
            { UIViewType.SaleQuoteView, new object[] { EnterSalesFormType.SaleQuote, EnterSalesFormType.SaleOrder, EnterSalesFormType.SaleInvoice } },
            { UIViewType.SaleOrderView, new object[] { EnterSalesFormType.SaleOrder, EnterSalesFormType.SaleQuote, EnterSalesFormType.SaleInvoice } },
            { UIViewType.SaleInvoiceView, new object[] { EnterSalesFormType.SaleInvoice, EnterSalesFormType.SaleQuote, EnterSalesFormType.SaleOrder } },
            { UIViewType.Purchases_EnterNewQuote, new object[] { EnterPurchasesFormType.Quote, EnterPurchasesFormType.Order, EnterPurchasesFormType.ReceiveItem, EnterPurchasesFormType.Bill } },
            { UIViewType.PurchaseOrder, new object[] { EnterPurchasesFormType.Order, EnterPurchasesFormType.Quote, EnterPurchasesFormType.ReceiveItem, EnterPurchasesFormType.Bill } },
            { UIViewType.PurchaseReceiveItemsView, new object[] { EnterPurchasesFormType.ReceiveItem, EnterPurchasesFormType.Quote, EnterPurchasesFormType.Order, EnterPurchasesFormType.Bill } },
            { UIViewType.PurchaseBillView, new object[] { EnterPurchasesFormType.Bill, EnterPurchasesFormType.Quote, EnterPurchasesFormType.Order, EnterPurchasesFormType.ReceiveItem } },
            { UIViewType.Card, new object[] { CardType.Customer, CardType.Supplier, CardType.Employee, CardType.Personal } },
        };

        /// <summary>The card list's kinds (those its search tells apart, set through SetFilterType) and the card type a new card of each takes.</summary>
        private static readonly Dictionary<CardSearchType, object> CardListKinds = new Dictionary<CardSearchType, object>
        {
            { CardSearchType.All, null }, { CardSearchType.Customer, CardType.Customer }, { CardSearchType.Supplier, CardType.Supplier }, { CardSearchType.Employee, CardType.Employee }, { CardSearchType.OtherContact, CardType.Personal },
        };

        /// <summary>The kind chosen on a list that its New makes: a register's kind of sale or purchase, the card list's card type.</summary>
        private static readonly Dictionary<Type, Func<GenericView, object>> ListKinds = new Dictionary<Type, Func<GenericView, object>>
        {
            { typeof(SalesRegisterController), view => ((SalesRegisterController)view.Controller).ListType == SalesRegisterTypes.Quotes ? EnterSalesFormType.SaleQuote : ((SalesRegisterController)view.Controller).ListType == SalesRegisterTypes.Orders ? EnterSalesFormType.SaleOrder : EnterSalesFormType.SaleInvoice },
            { typeof(PurchaseBillController), view => ((PurchaseBillController)view.Controller).ListType == PurchaseRegisterTypes.Quotes ? EnterPurchasesFormType.Quote : ((PurchaseBillController)view.Controller).ListType == PurchaseRegisterTypes.Orders ? EnterPurchasesFormType.Order : EnterPurchasesFormType.Bill },
            { typeof(CardListController), view => view._cardKind },
        };

        private object _cardKind;

        /// <summary>The screen and entity info of a new record of that kind: a sale or purchase through its enter screen, which opens the screen of the form type given first; a card of the type given first.</summary>
        private static (UIViewType View, EntityInfo Info) NewOfKind(UIViewType viewType, object kind)
        {
            var view = kind is EnterSalesFormType ? UIViewType.SaleInvoice : kind is EnterPurchasesFormType ? UIViewType.PurchaseBill : viewType;
            return (view, kind == null ? new EntityInfo(EditMode.New) : new EntityInfo(null, null, EditMode.New, kind));
        }

        /// <summary>A drop-down of kinds names each kind by the text its controller lists it with (the employee's payment method "Electronic"), else as first declared (the later names of its value, such as a supplier's Vendor, are aliases).</summary>
        private static void ShowKindNames(ComboBox choice, IDictionary<object, string> texts = null)
        {
            choice.FormattingEnabled = true;
            choice.Format += (sender, e) => e.Value = e.ListItem is Enum kind ? (texts != null && texts.TryGetValue(kind, out var text) ? text : KindName(kind)) : e.Value;
        }

        private static string KindName(Enum kind)
        {
            return kind.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).FirstOrDefault(f => Equals(f.GetValue(null), kind))?.Name ?? kind.ToString();
        }

        /// <summary>The kinds its opener takes, which alone a filter screen offers (a statements tab's, given by the tab as it opens its advanced filters).</summary>
        private object[] _offeredKinds;

        /// <summary>
        /// The kinds a record's kind field offers, each once: a card's, the card types a card is made of; those its opener takes; else those its controller lists
        /// (the account's GetAccountTypesList, GetSubAccountsTypeList); else every value.
        /// </summary>
        private object[] KindsOf(Type type, string field = null)
        {
            var kinds = type == typeof(CardType) ? RecordKinds[UIViewType.Card] : _offeredKinds?[0].GetType() == type ? _offeredKinds : KindTexts(type, field)?.Select(k => k.Key);
            return (kinds ?? Enum.GetValues(type).Cast<object>()).Distinct().ToArray();
        }

        /// <summary>The fields whose kinds their controller lists under the field's name, for the record (a payroll category's Stp Category, src's GetStpCategoryList for its kind; Stp2 Category, GetStp2CategoryList).</summary>
        private static readonly string[] NamedKindLists = { "StpCategory", "Stp2Category" };

        /// <summary>The kinds held under the program's own type that src names as its own kind of the same value (a credit terms' payment type, as src's TermsPaymentType text).</summary>
        private static readonly Dictionary<Type, Type> SrcKinds = new Dictionary<Type, Type> { { typeof(PaymentTermsType), typeof(TermsPaymentType) } };

        /// <summary>The kinds the controller lists (for a field of NamedKindLists, its Get{Field}List), each with its text; else src's text of its own kind of the same value; null when it lists none, or none for this record (a super category of no contribution basis).</summary>
        private List<KeyValuePair<object, string>> KindTexts(Type type, string field = null)
        {
            var pair = typeof(KeyValuePair<,>).MakeGenericType(type, typeof(string));
            var listed = Controller.GetType().GetMethods().FirstOrDefault(m => m.GetParameters().Length == 0 && (NamedKindLists.Contains(field) ? m.Name == "Get" + field + "List" && typeof(IEnumerable<>).MakeGenericType(pair).IsAssignableFrom(m.ReturnType) : m.ReturnType == typeof(List<>).MakeGenericType(pair)));
            if (listed == null && SrcKinds.TryGetValue(type, out var src))
            {
                return Enum.GetValues(type).Cast<object>().Select(k => new KeyValuePair<object, string>(k, ((Enum)Enum.ToObject(src, Convert.ToInt32(k))).GetLocalisedText(Controller.Context?.ProductProfile))).ToList();
            }
            try
            {
                return (listed?.Invoke(Controller, null) as System.Collections.IEnumerable)?.Cast<object>().Select(k => new KeyValuePair<object, string>(k.GetType().GetProperty("Key").GetValue(k), (string)k.GetType().GetProperty("Value").GetValue(k))).ToList();
            }
            catch (System.Reflection.TargetInvocationException e) when (e.InnerException is ArgumentException)
            {
                return null;
            }
        }

        /// <summary>An account's type chosen by itself (not through its sub-type) gives the account the sub-type src defaults that type to (GetDefaultSubAccountsType).</summary>
        private void JoinAccountType()
        {
            if (Controller is UI.Controllers.Accounts.AccountController account && DataRecord is UI.Model.Facades.Accounts.UIAccount record)
            {
                record.UIPropertyChanged += (sender, e) => { if (e.PropertyName == nameof(record.AccountType) && !e.SecondaryChange) Perform(() => { record.SubType = account.GetDefaultSubAccountsType(record.AccountType); RefreshData(); }); };
            }
        }

        /// <summary>The card list's Kind, which lists the cards of that kind; and the Kind of a plain new record (given nothing but its kind), which makes a new one of the kind picked in its place.</summary>
        private Control CreateKindChoice(UIViewType viewType)
        {
            var kinds = Controller is CardListController ? CardListKinds.Keys.Cast<object>().ToArray() : DataRecord != null && Controller.EntInfo?.Mode == EditMode.New && !(Controller.EntInfo.Parameters?.Length > 1) && RecordKinds.TryGetValue(viewType, out var recordKinds) ? recordKinds : null;
            if (kinds == null)
            {
                return null;
            }
            object current = Controller is CardDetailController card ? card.CurrentCardType : kinds[0];
            var choice = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200, DataSource = kinds.Contains(current) ? kinds : new[] { current }.Concat(kinds).ToArray() };
            ShowKindNames(choice);
            choice.BindingContext = new BindingContext();
            choice.SelectedItem = current;
            choice.SelectedIndexChanged += (sender, e) => Perform(() =>
            {
                if (Equals(choice.SelectedItem, current))
                {
                    return;
                }
                current = choice.SelectedItem;
                if (Controller is CardListController cards)
                {
                    cards.SetFilterType((CardSearchType)choice.SelectedItem);
                    _cardKind = CardListKinds[(CardSearchType)choice.SelectedItem];
                    _grid.DataSource = ReadProperty("DataList") ?? _grid.DataSource;
                    RefreshData();
                    return;
                }
                // Closed first, this screen gives the front back to its opener before the new one opens in front of it.
                var open = NewOfKind(viewType, choice.SelectedItem);
                var presenter = Controller.Context.Presenter;
                ConfirmOnClose = false;
                Close();
                presenter.ShowUIView(open.View, open.Info, _refreshMethod);
            });
            var panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            panel.Controls.Add(new Label { Text = "Kind", AutoSize = true, Anchor = AnchorStyles.Left });
            panel.Controls.Add(choice);
            return panel;
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Cards;
using VALNEVIK.Huxley.UI.Controllers.TimeBilling;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;

namespace VALNEVIK.Huxley.App.Views
{
    public partial class GenericView
    {
        /// <summary>List screens that list the rows of a record chosen above the list (a settable facade of the controller), listed anew on each choice: the activity slips of the employee or supplier chosen.</summary>
        private static readonly Dictionary<Type, string> ListRecordChoices = new Dictionary<Type, string>
        {
            { typeof(MultipleActivitySlipListController), nameof(MultipleActivitySlipListController.Card) },
        };

        /// <summary>A list screen's filter value chosen from the key and text pairs its controller offers: the layout of the sales an e-mail tab lists and sends.</summary>
        private static readonly Dictionary<Type, (string Filter, string Value, string Offered)> OfferedChoices = new Dictionary<Type, (string, string, string)>
        {
            { typeof(UI.Controllers.Sales.PrintInvoicesEmailController), ("PrintStatementsFilter", "SaleType", "GetSaleTypeList") },
        };

        /// <summary>
        /// The parts of a customer's, employee's or supplier's card: a button each on the stored card, opening the part's screen on the card.
        /// A part of the card's own record works in the card's session, so what it records is the card, and shows the part of the record
        /// its controller reads (none named: the card, read by the history's controllers as it is); the jobs are a list. A part deletes no card.
        /// </summary>
        private static readonly (CardType Type, string Text, UIViewType View, bool OfRecord, bool IsList, string Shows)[] CardParts =
        {
            (CardType.Customer, "Selling Details", UIViewType.CardSellingDetails, true, false, nameof(UICustomer.SellingDetails)),
            (CardType.Customer, "Credit Limit and Hold", UIViewType.CustomerCreditAndHold, false, false, null),
            (CardType.Customer, "Payment Details", UIViewType.CardPaymentDetailsCustomer, true, false, nameof(UICustomer.PaymentDetails)),
            (CardType.Customer, "History", UIViewType.CustomerHistory, true, false, null),
            (CardType.Customer, "Jobs", UIViewType.CardJob, false, true, null),
            (CardType.Employee, "Payment Details", UIViewType.CardPaymentDetailsEmployee, true, false, nameof(UIEmployee.PaymentDetails)),
            (CardType.Supplier, "Buying Details", UIViewType.CardBuyingDetails, true, false, nameof(UISupplier.BuyingDetails)),
            (CardType.Supplier, "History", UIViewType.SupplierHistory, true, false, null),
        };

        /// <summary>The part of the record a card's part shows (the employee's payment details: the method and bank accounts), or the record itself.</summary>
        private object CardPartShown(UIViewType viewType)
        {
            _partField = CardParts.FirstOrDefault(p => p.View == viewType).Shows;
            _partKeeps = PartKeeps.TryGetValue(viewType, out var keeps) ? keeps : null;
            var part = _partField == null ? DataRecord : DataRecord.GetType().GetProperty(_partField).GetValue(DataRecord);
            return part as IUIObject ?? DataRecord;
        }

        private string _partField;

        /// <summary>The fields of a card's part whose record (a new customer's selling details) holds the card's values in these alone: the limit and hold; the fields of a sale or purchase its terms screen shows: its terms and the dates they give.</summary>
        private static readonly Dictionary<UIViewType, string[]> PartKeeps = new Dictionary<UIViewType, string[]>
        {
            { UIViewType.CustomerCreditAndHold, new[] { nameof(UICustomerSellingDetails.CreditLimit), nameof(UICustomerSellingDetails.IsOnHold) } },
            { UIViewType.CreditTerms, new[] { nameof(UI.Model.Interfaces.IUISaleTerms.CreditTerms), nameof(UI.Model.Interfaces.IUISaleTerms.DiscountDate), nameof(UI.Model.Interfaces.IUISaleTerms.DueDate), nameof(UI.Model.Interfaces.IUISaleTerms.MonthFinanceCharge) } },
        };

        private string[] _partKeeps;

        /// <summary>A field or lines of the record beside the part its card's part shows, or beside the fields it keeps.</summary>
        private bool IsBesidePartField(object record, System.Reflection.PropertyInfo property)
        {
            return record == DataRecord && (_partField != null && property.Name != _partField || _partKeeps != null && !_partKeeps.Contains(property.Name));
        }

        /// <summary>Lists that keep the rows they read, read anew before they relist: the card's jobs, once a job is recorded.</summary>
        private static readonly Dictionary<Type, Action<IController>> ReadAnew = new Dictionary<Type, Action<IController>>
        {
            { typeof(CardJobController), list => ((CardJobController)list).ResetCardJobs() },
        };

        /// <summary>Whether a card's part handed back what it recorded (the credit limit and hold): the card is changed.</summary>
        private bool _partHandedBack;

        /// <summary>What the card's parts of its record show, changed in place: the card is changed while one is, until a part records the card.</summary>
        private readonly List<IUIObject> _partsShown = new List<IUIObject>();

        /// <summary>The customer's amount past due, shown on its credit limit and hold screen.</summary>
        private decimal? _pastDue;

        /// <summary>
        /// A card's part opens handed the card's own record as a customer, employee or supplier, so what the part changes the card keeps:
        /// a part of that record shows it, the jobs list lists the card's jobs, and the credit limit and hold start from the
        /// customer's (read with its amount past due, before its record is shown).
        /// </summary>
        private void OpenOnCard(UIViewType viewType, IController controller, EntityInfo entityInfo)
        {
            var handed = entityInfo?.Parameters?.FirstOrDefault() as UICard;
            if (handed == null || !CardParts.Any(p => p.View == viewType))
            {
                return;
            }
            if (controller.GetType().GetProperty("DataRecord")?.PropertyType.IsInstanceOfType(handed) == true)
            {
                controller.GetType().GetMethod("InvokeInjectDataRecord", new[] { typeof(IUIObject) }).Invoke(controller, new object[] { handed });
            }
            if (controller is CardJobController jobs)
            {
                jobs.LinkedCard = handed;
            }
            if (controller is CustomerCreditAndHoldController credit && credit.CustomerParameter != null)
            {
                _pastDue = credit.GetCurrentlyPastDue();
            }
        }

        /// <summary>The card's part buttons; the credit limit and hold's amount past due, and its limit and hold taken back to the customer.</summary>
        private void AddCardPartActions(FlowLayoutPanel buttons)
        {
            if (Controller is CardDetailController && DataRecord is UICard card && Controller.EntInfo?.Id != null)
            {
                foreach (var part in CardParts.Where(p => p.Type == card.Type))
                {
                    AddButton(buttons, part.Text, () => Perform(() =>
                    {
                        var handed = card.Type == CardType.Customer ? (UICard)new UICustomer((ICustomer)card.BusinessObject) : card.Type == CardType.Employee ? new UIEmployee((IEmployee)card.BusinessObject) : new UISupplier((ISupplier)card.BusinessObject);
                        handed.InjectPaymentHistory(card.PaymentHistory);
                        // The part opens on the card as it is, so closing it unchanged asks nothing.
                        handed.ResetIsDirty();
                        var entityInfo = part.IsList ? new EntityInfo(null, null, EditMode.None, handed) : new EntityInfo(null, card.Id, EditMode.Edit, handed);
                        // A part that records nothing of its own (the credit limit and hold) hands what it records back to the card, which then has it to save;
                        // a part of the card's record changes the card in place, until a part records the card.
                        if (part.Shows != null)
                        {
                            _partsShown.Add((IUIObject)handed.GetType().GetProperty(part.Shows).GetValue(handed));
                        }
                        var handsBack = part.IsList ? null : (BeginNotificationRefreshMethod)(args => { if (part.OfRecord) _partsShown.Clear(); else _partHandedBack = true; });
                        ((UIViewPresenter)Controller.Context.Presenter).ShowUIView(part.View, entityInfo, handsBack, part.OfRecord ? UIContextFactory.ForController(Controller.Context, UIViewPresenter.GetControllerType(part.View)) : null);
                    }));
                }
            }
            if (Controller is CustomerCreditAndHoldController credit && DataRecord is UICustomerSellingDetails limits && credit.CustomerParameter != null)
            {
                Controls.Add(new Label { Text = "Currently Past Due: " + _pastDue, Dock = DockStyle.Top, AutoSize = true });
                // Recorded (or saved as it closes), the limit and hold go back to the customer, which its card keeps when recorded.
                FormClosed += (sender, e) =>
                {
                    if (DialogResult == DialogResult.OK)
                    {
                        credit.CustomerParameter.SellingDetails.CreditLimit = limits.CreditLimit;
                        credit.CustomerParameter.SellingDetails.IsOnHold = limits.IsOnHold;
                    }
                };
            }
        }

        /// <summary>
        /// A card's parts; the record a list is of, or a value of its filter, chosen above it; the activity slips entered as rows (Add Line, each
        /// activity, card, customer and job chosen in place) and recorded together through the
        /// controller's save, which checks them first and saves the changed ones.
        /// </summary>
        private void AddTimeBillingActions(FlowLayoutPanel buttons, IList list)
        {
            AddCardPartActions(buttons);
            if (list != null && ListRecordChoices.TryGetValue(Controller.GetType(), out var name))
            {
                var property = Controller.GetType().GetProperty(name);
                var panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
                panel.Controls.Add(new Label { Text = SplitWords(name), AutoSize = true, Anchor = AnchorStyles.Left });
                panel.Controls.Add(CreateChoice(Controller, property, LookupFor(property.PropertyType)));
                Controls.Add(panel);
            }
            if (list != null && OfferedChoices.TryGetValue(Controller.GetType(), out var offered))
            {
                var filter = Controller.GetType().GetProperty(offered.Filter).GetValue(Controller);
                var value = filter.GetType().GetProperty(offered.Value);
                var pairs = ((IEnumerable)Controller.GetType().GetMethod(offered.Offered, Type.EmptyTypes).Invoke(Controller, null)).Cast<object>().ToList();
                Func<object, string, object> part = (pair, name) => pair.GetType().GetProperty(name).GetValue(pair);
                var choice = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
                choice.Items.AddRange(pairs.Select(p => part(p, "Value")).ToArray());
                choice.SelectedIndex = pairs.FindIndex(p => Equals(part(p, "Key"), value.GetValue(filter)));
                choice.SelectedIndexChanged += (sender, e) => Perform(() => value.SetValue(filter, part(pairs[choice.SelectedIndex], "Key")));
                var panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
                panel.Controls.AddRange(new Control[] { new Label { Text = SplitWords(offered.Value), AutoSize = true, Anchor = AnchorStyles.Left }, choice });
                Controls.Add(panel);
            }
            if (Controller is MultipleActivitySlipListController slips && list != null && !IsReadOnly)
            {
                slips.PerformSave = rows => slips.SaveChanges(rows);
                // The cell shown for the value (its drop-down, where the value is chosen) is the one focused.
                slips.FocusCell = (column, row) => _grid.CurrentCell = _grid.Rows[row].Cells[_grid.Columns.Cast<DataGridViewColumn>().First(c => c.Name == column && c.Visible).Index];
                AddChoiceColumns(_grid, typeof(UIActivitySlip));
                AddButton(buttons, "Add Line", () => Perform(() =>
                {
                    var rows = (System.ComponentModel.IBindingList)_grid.DataSource;
                    var index = rows.IndexOf(rows.AddNew());
                    _grid.CurrentCell = _grid.Rows[index].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
                }));
                AddButton(buttons, "Record", () => Perform(() =>
                {
                    _grid.EndEdit();
                    var args = new ButtonClickedArgs(BaseFormButtons.Save);
                    if (slips.SaveChanges(args) && args.CloseForm)
                    {
                        ConfirmOnClose = false;
                        Close();
                    }
                }));
            }
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Utils.BusinessEvents;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// A list of recorded transactions (the bank register, Find Transactions, the transaction journal): a row opens its
    /// transaction by its business event id, as src opens one (ShowUIViewBusinessEvent), on the screen of its kind; a transaction's screen
    /// shows it read-only once it can't be changed, and offers its reversal.
    /// </summary>
    public partial class GenericView
    {
        /// <summary>Kinds src's routing names no screen for ("Need to add handle for windowID: Unknown"), opened as src opens them elsewhere: a super payment on Pay Superannuation, as its Authorise Now does; a liability payment on Pay Liabilities (its Modify mode is Edit).</summary>
        private static readonly Dictionary<Type, UIViewType> OwnScreens = new Dictionary<Type, UIViewType>
        {
            { typeof(API.Entities.PayrollAU.IPaySuperannuationEvent), UIViewType.PaySuperannuation },
            { typeof(API.Entities.PayrollAU.IPayLiabilityEvent), UIViewType.PayrollLiabilities },
        };

        private void AddTransactionOpen(FlowLayoutPanel buttons, IList list, bool isDialog)
        {
            var record = FacadeRecordType(ListBindingHelper.GetListItemType(list));
            if (record?.GetProperty("BusinessEventId") == null || buttons.Controls.OfType<Button>().Any(b => b.Text == "Open"))
            {
                return;
            }
            void OpenEvent() => Perform(() =>
            {
                if ((SelectedItem as IUIObject)?.BusinessObject is object row && record.GetProperty("BusinessEventId").GetValue(row) is int id && id > 0)
                {
                    OpenTransaction(id);
                }
            });
            AddButton(buttons, "Open", OpenEvent);
            if (!isDialog)
            {
                _grid.CellDoubleClick += (sender, e) => OpenEvent();
            }
        }

        /// <summary>The recorded transaction of that id opens on the screen of its kind, as src opens one by its id (on its own screen where src's routing names none); the list lists anew once it is recorded.</summary>
        private void OpenTransaction(int id)
        {
            var kind = Controller.Context.CreateService<Presentation.API.IPresentationService>(false).GetBaseBusinessEventSummaryById(id)?.BusinessDomainType;
            if (kind != null && OwnScreens.TryGetValue(kind, out var screen))
            {
                Controller.Context.Presenter.ShowUIView(screen, new EntityInfo(kind, id, EditMode.Edit), args => Perform(Relist));
                return;
            }
            Controller.Context.Presenter.ShowUIViewBusinessEvent(Controller.Context, id, args => Perform(Relist));
        }

        /// <summary>
        /// A recorded transaction that its controller says can't be changed (its TransactionsCantBeChanged, or, where it has none, its CanReverse,
        /// else its ChangeableTransactions false), or that is a payment of a converted order's deposit or its transfer from deposits (its IsConvertedPayment),
        /// opens read-only, as a file open read-only does.
        /// </summary>
        private bool IsLocked()
        {
            return IsRecordedTransaction() && ((ReadProperty("TransactionsCantBeChanged") ?? ReadProperty("CanReverse") ?? Unchangeable()) is true || ReadProperty("IsConvertedPayment") is true);
        }

        /// <summary>
        /// A list's row that is a recorded transaction (a register's sale or purchase: src's registers tell their rows by their SaleType or PurchaseType, and orders
        /// and quotes are none; a sale on the Sale Invoice List), while its controller says transactions can't be changed (its TransactionsCantBeChanged), offers
        /// no Delete Item or Delete, as the transaction's own screen opens read-only.
        /// </summary>
        private bool IsLockedRow(object row) => ReadProperty("TransactionsCantBeChanged") is true && ((row as UI.Model.Interfaces.IUISalesRegister)?.SaleType == "Invoice"
            || (row as UI.Model.Interfaces.IUIPurchaseRegister)?.PurchaseType == "Bill" || (row as IUIObject)?.BusinessObject is API.Entities.ISaleEvent);

        /// <summary>A list's delete (its Delete, a register's Delete Item) is offered on the row chosen unless that row is locked.</summary>
        private void LockOnRow(Button delete, IList list)
        {
            if (list != null)
            {
                _grid.CurrentCellChanged += (sender, e) => delete.Enabled = !IsLockedRow(SelectedItem);
            }
        }

        private bool? Unchangeable() => !(ReadProperty("ChangeableTransactions") as bool?);

        private bool IsRecordedTransaction() => DataRecord?.BusinessObject is API.Entities.IBusinessEventBase recorded && !recorded.IsNew;

        /// <summary>
        /// A recorded transaction that may be reversed (its controller's CanReverse, or, where it has none, its TransactionsCantBeChanged, else its
        /// ChangeableTransactions false), and is
        /// no payment of a converted order's deposit (its IsConvertedPayment, where it has one), offers Reverse Transaction: src's LoadReversal
        /// turns its controller to the reversal, a new transaction, which a view of its own shows in place of this one, to be recorded as any new one.
        /// </summary>
        private void AddReversal(FlowLayoutPanel buttons)
        {
            var loadReversal = Controller.GetType().GetMethod("LoadReversal", Type.EmptyTypes);
            if (loadReversal != null && IsRecordedTransaction() && (ReadProperty("CanReverse") ?? ReadProperty("TransactionsCantBeChanged") ?? Unchangeable()) is true && !(ReadProperty("IsConvertedPayment") is true))
            {
                AddButton(buttons, "Reverse Transaction", () => Perform(() =>
                {
                    loadReversal.Invoke(Controller, null);
                    _handedOn = true;
                    ConfirmOnClose = false;
                    ((UIViewPresenter)Controller.Context.Presenter).ShowInPlaceOf(this, new GenericView(ViewType, Controller, _refreshMethod, false, _alert));
                }));
            }
        }
    }
}

/*
 * Holds the cheque printing filter and print settings for binding. Most values are written
 * straight to a new PrintChequesFilter business object, while the chosen form stays on this
 * object. The account is kept only as an id, and Account looks up and wraps the record through the
 * context each time it is read. UpdateFilter copies every setting from another filter through the
 * same notifying setters.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>The cheques asked for: the account they are drawn on, a number and date range, their kind, only unprinted ones, and the form and copies to print.</summary>
    public class UIPrintChequesFilter : UIObject<IUIPrintChequesFilter>
    {
        /// <summary>
        /// Lives only on this object. UpdateFilter copies the reference, so two filters may end up
        /// sharing one template model.
        /// </summary>
        private UIFormTemplateDefinition _selectedFormforCheque;

        public UIPrintChequesFilter() : base(new PrintChequesFilter())
        {
        }

        public int? AccountId
        {
            get { return BusinessObject.AccountId; }
            // The equality check suppresses notifications when the id is unchanged. On a real
            // change it also raises Account, because Account is computed from this id.
            set { if (BusinessObject.AccountId != value) { BusinessObject.AccountId = value; OnPropertyChanged(nameof(AccountId)); OnPropertyChanged(nameof(Account)); } }
        }

        /// <summary>The account the cheques are drawn on, read from the file.</summary>
        public UIAccount Account
        {
            get
            {
                IAccount account;
                // Needs an id, a context and a successful reference lookup; if any of these is
                // missing, the result is null. A new UI model is built on every read, so bindings
                // get a fresh object after each Account notification.
                return AccountId.HasValue && Context != null && Context.TryGetReferenceObject(AccountId.Value, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
        }

        public void SetAccount(IUIDefaultAccount account)
        {
            // A null default account clears the filter's account id to null.
            AccountId = account?.AccountId;
        }

        public string ChequeFromId
        {
            get { return BusinessObject.ChequeFromId; }
            set { BusinessObject.ChequeFromId = value; OnPropertyChanged(nameof(ChequeFromId)); }
        }

        public string ChequeToId
        {
            get { return BusinessObject.ChequeToId; }
            set { BusinessObject.ChequeToId = value; OnPropertyChanged(nameof(ChequeToId)); }
        }

        public ChequeTypeFilter ChequeType
        {
            get { return BusinessObject.ChequeType; }
            set { BusinessObject.ChequeType = value; OnPropertyChanged(nameof(ChequeType)); }
        }

        public DateTime? FromDate
        {
            get { return BusinessObject.FromDate; }
            set { BusinessObject.FromDate = value; OnPropertyChanged(nameof(FromDate)); }
        }

        public DateTime? ToDate
        {
            get { return BusinessObject.ToDate; }
            set { BusinessObject.ToDate = value; OnPropertyChanged(nameof(ToDate)); }
        }

        public bool SelectUnprintedOnly
        {
            get { return BusinessObject.SelectUnprintedOnly; }
            set { BusinessObject.SelectUnprintedOnly = value; OnPropertyChanged(nameof(SelectUnprintedOnly)); }
        }

        public string FirstChequeNumberInPrinter
        {
            get { return BusinessObject.FirstChequeNumberInPrinter; }
            set { BusinessObject.FirstChequeNumberInPrinter = value; OnPropertyChanged(nameof(FirstChequeNumberInPrinter)); }
        }

        public int PrintNCopiesOfEach
        {
            get { return BusinessObject.PrintNCopiesOfEach; }
            set { BusinessObject.PrintNCopiesOfEach = value; OnPropertyChanged(nameof(PrintNCopiesOfEach)); }
        }

        public UIFormTemplateDefinition SelectedFormforCheque
        {
            get { return _selectedFormforCheque; }
            set { _selectedFormforCheque = value; OnPropertyChanged(nameof(SelectedFormforCheque)); }
        }

        /// <summary>Takes every setting of the given filter.</summary>
        public void UpdateFilter(UIPrintChequesFilter filter)
        {
            // AccountId is the only setter here that raises notifications solely when the value
            // differs; every other property below notifies even when the copied value is the same.
            AccountId = filter.AccountId;
            ChequeFromId = filter.ChequeFromId;
            ChequeToId = filter.ChequeToId;
            ChequeType = filter.ChequeType;
            FromDate = filter.FromDate;
            ToDate = filter.ToDate;
            SelectUnprintedOnly = filter.SelectUnprintedOnly;
            FirstChequeNumberInPrinter = filter.FirstChequeNumberInPrinter;
            PrintNCopiesOfEach = filter.PrintNCopiesOfEach;
            // The template is taken by reference, not copied.
            SelectedFormforCheque = filter.SelectedFormforCheque;
        }
    }
}

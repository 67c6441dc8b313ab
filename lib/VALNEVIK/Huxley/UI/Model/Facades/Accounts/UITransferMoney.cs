/*
 * Editable view of a money transfer over ITransferMoneyEvent. Scalar setters write the business
 * object and then raise property-changed. The two accounts are held as lookup wrappers. Each is
 * resolved from its stored id through the Context on its first successful read, then cached.
 * Setting an account stores both the wrapper and its id on the business object.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UITransferMoney : UIEntity<ITransferMoneyEvent>
    {
        /// <summary>
        /// These cache the two account lookups; null means the account is not yet resolved or was
        /// not found.
        /// </summary>
        private UIAccountLookup _accountFrom;
        private UIAccountLookup _accountTo;

        public UITransferMoney()
        {
        }

        public UITransferMoney(ITransferMoneyEvent businessObject) : base(businessObject)
        {
        }

        /// <summary>
        /// Exposed as Reference but stored as the event's EventId.
        /// </summary>
        public string Reference
        {
            get { return BusinessObject.EventId; }
            set { BusinessObject.EventId = value; OnPropertyChanged(nameof(Reference)); }
        }

        public DateTime? TransferDate
        {
            get { return BusinessObject.TransferDate; }
            set { BusinessObject.TransferDate = value; OnPropertyChanged(nameof(TransferDate)); }
        }

        public decimal Amount
        {
            get { return BusinessObject.Amount; }
            set { BusinessObject.Amount = value; OnPropertyChanged(nameof(Amount)); }
        }

        public string Memo
        {
            get { return BusinessObject.Memo; }
            set { BusinessObject.Memo = value; OnPropertyChanged(nameof(Memo)); }
        }

        /// <summary>The account the money leaves; read from the file's account rows when first asked for.</summary>
        public UIAccountLookup AccountFrom
        {
            // A failed lookup leaves the cache null, so the next read tries again.
            get { return _accountFrom ?? (_accountFrom = Lookup(BusinessObject.AccountFromId)); }
            set
            {
                _accountFrom = value;
                // Assigning null clears the stored id as well as the cached wrapper.
                BusinessObject.AccountFromId = value?.Id;
                OnPropertyChanged(nameof(AccountFrom));
            }
        }

        /// <summary>The account the money goes to.</summary>
        public UIAccountLookup AccountTo
        {
            // Same caching rule as AccountFrom, applied to AccountToId.
            get { return _accountTo ?? (_accountTo = Lookup(BusinessObject.AccountToId)); }
            set
            {
                _accountTo = value;
                BusinessObject.AccountToId = value?.Id;
                OnPropertyChanged(nameof(AccountTo));
            }
        }

        public bool IsInEditTemplateMode { get; set; }

        private UIAccountLookup Lookup(int? accountId)
        {
            IAccountLookup account;
            // Returns null when there is no id, no Context, or no lookup row for that id.
            if (!accountId.HasValue || Context == null || !Context.TryGetLookupObject(accountId.Value, out account))
            {
                return null;
            }
            var model = new UIAccountLookup(account);
            // The new wrapper is given the same Context as this transfer.
            model.SetContext(Context);
            return model;
        }
    }
}

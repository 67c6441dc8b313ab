/*
 * Wraps an activity slip transaction, passing the customer and date through with change notices.
 * Its lines are exposed as a bound list that is built on first read from the record's Lines and
 * then cached.
 */
using System;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.TimeBilling
{
    /// <summary>Activity slips being billed on an invoice.</summary>
    public class UIActivitySlipTransaction : UIEntity<IActivitySlipTransaction>
    {
        private UIActivitySlipTransactionLineList _transactionLines;

        public UIActivitySlipTransaction()
        {
        }

        public UIActivitySlipTransaction(IActivitySlipTransaction transaction) : base(transaction)
        {
        }

        /// <summary>
        /// The list keeps a reference to the record's Lines list, so edits to it change the record;
        /// if the record's list is later replaced, the cached list is not rebuilt.
        /// </summary>
        public UIActivitySlipTransactionLineList TransactionLines => _transactionLines ?? (_transactionLines = new UIActivitySlipTransactionLineList(BusinessObject.Lines));

        public int? CustomerId
        {
            get { return BusinessObject.CustomerId; }
            set { BusinessObject.CustomerId = value; OnPropertyChanged(nameof(CustomerId)); }
        }

        public DateTime ActivitySlipTransactionDate
        {
            get { return BusinessObject.ActivitySlipTransactionDate; }
            set { BusinessObject.ActivitySlipTransactionDate = value; OnPropertyChanged(nameof(ActivitySlipTransactionDate)); }
        }
    }
}

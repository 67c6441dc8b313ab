/*
 * Base for recap controllers that preview journal transactions on the transaction summary screen.
 * A subclass overrides GetJournalTransactions, and JournalList runs it once, flattens the result
 * through RecapUtility.GetJournalList and caches it. The current event is read from parameter
 * index 0, and both currency properties report the company's local currency code.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CashTransactions;
using VALNEVIK.Huxley.UI.Utilities;


namespace VALNEVIK.Huxley.UI.Controllers.CashTransactions
{
    ///<summary>
    /// Controller for recap transfers on transaction summary screen, such as PayBill, ReceivePayment, PurchaseOrders, etc.
    ///</summary>
    public class RecapTransactionsHelperController<IServ, IPubBusObj, UIEntList, UIEnt> : BaseControllerHelper<IServ, IPubBusObj, UIEntList, UIEnt>, IRecapTransactionsController
        where IServ : class, IServiceBase
        where IPubBusObj : class
        where UIEntList : UIObjectList<UIEnt, IPubBusObj>
        where UIEnt : UIObject<IPubBusObj>
    {
        private IEnumerable<UIJournalTransactionFlat> _journalList;

        public RecapDisplayType RecapDisplayType
        {
            // Fixed for every subclass: the recap is always shown as a cash transaction summary
            // transfer.
            get { return RecapDisplayType.CashTransactionSummaryTransfer; }
        }

        /// <summary>
        /// The transaction currency LocalCurrency.
        /// </summary>
        public string LocalCurrency
        {
            get { return Context.CompanySettings.LocalCurrencyFormat.CurrencyCode; }
        }

        public string OriginatingCurrency
        {
            // Returns the local currency, so the originating and local currency are always
            // reported as the same code.
            get { return LocalCurrency; }
        }

        /// <summary>
        /// The current event being processed.
        /// </summary>
        protected UIEnt CurrentEvent
        {
            get { return EntInfo.Parameters.Length > 0 ? EntInfo.Parameters[0] as UIEnt : null; }
        }

        /// <summary>
        /// The Journal transactions filtered to only the Cash transactions.
        /// </summary>
        public IEnumerable<UIJournalTransactionFlat> JournalList
        {
            get
            {
                // Computed lazily, and only once a current event exists. A non-null list is kept
                // for the controller's lifetime, so later parameter changes are not reflected.
                if (_journalList == null && CurrentEvent != null)
                {
                    var journalTransactions = GetJournalTransactions();
                    _journalList = RecapUtility.GetJournalList(journalTransactions, Context);
                }
                return _journalList;
            }
        }

        protected virtual IEnumerable<IJournalTransaction> GetJournalTransactions()
        {
            // By default there are no transactions, and subclasses supply the actual preview.
            return null;
        }

        public string GetGroupText(UIJournalTransactionFlat transaction)
        {
            if (transaction == null)
                return string.Empty;

            // Joins the localised journal type, the short date in the current culture and the
            // description, each separated by two spaces. A missing date or description is simply
            // omitted, and a null transaction gives an empty string.
            var result = transaction.JournalType.GetLocalisedText(ProductProfile) + "  ";
            if (transaction.DateOccurred != null)
                result = result + transaction.DateOccurred.Value.ToString("d") + "  ";
            if(transaction.Description != null)
                result += transaction.Description;
            return result;
        }
    }
}

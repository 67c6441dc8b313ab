/*
 * Builds the recap journal list for an employee payment event from one journal transaction passed
 * as the first entity parameter. The transaction is flattened into rows through
 * RecapUtility.GetJournalList on first read, and the result is cached so later reads return the
 * same instance.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API.Controllers.CashTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.CashTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll;

namespace VALNEVIK.Huxley.UI.Controllers.CashTransactions
{
    public class PayEmployeeTemplateRecapARLiveController
        : RecapTransactionsTransferController<IEmployeePaymentEventService, IEmployeePaymentEvent, UIEmployeePaymentEventList, UIEmployeePaymentEvent>
    {
        private IEnumerable<UIJournalTransactionFlat> _journalList;
        public override IEnumerable<UIJournalTransactionFlat> JournalList
        {
            get
            {
                // A missing transaction still yields a non-null empty list, because GetJournalList
                // returns null only for a null input; the cache is therefore filled after the
                // first read.
                if (_journalList == null)
                {
                    var lstJournalTransaction = JournalTransaction != null
                        ? new List<IJournalTransaction> {JournalTransaction}
                        : new List<IJournalTransaction>();
                    IEnumerable<IJournalTransaction> journalsTransaction = lstJournalTransaction;
                    _journalList = RecapUtility.GetJournalList(journalsTransaction, Context);
                }
                return _journalList;
            }
        }

        private IJournalTransaction JournalTransaction
        {
            get
            {
                // Parameters is read by position; a first parameter of another type also gives
                // null through the as cast, which leads to an empty journal list.
                return EntInfo.Parameters.Any()
                           ? EntInfo.Parameters[0] as IJournalTransaction
                           : null;
            }
        }
    }
}

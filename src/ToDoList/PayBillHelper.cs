/*
 * Pays a set of open purchases inside one transaction, with one pay-bill record per supplier card.
 * The first item for a card creates and initialises a PayBillController for that card and purchase
 * and sets its date. Later items for the same card find their purchase line in that record and
 * apply the full amount owed. All records are then saved inside a single TransactionScope so they
 * commit together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Controllers.ToDoList
{
    public class PayBillHelper
    {
        private IUIContext _context;

        public PayBillHelper(IUIContext context)
        {
            _context = context;
        }

        public bool PayBills(IEnumerable<UIOpenPurchaseItem> openPurchaseList, DateTime transactionDate)
        {
            // Keyed by card Id, so each supplier gets exactly one pay-bill controller and record.
            var groupedOpenBills = new Dictionary<int, PayBillController>();

            // 'hydrate' pay bill transactions
            foreach (var openPurchase in openPurchaseList)
            {
                var transactionId = openPurchase.Id;
                var cardId = openPurchase.CardId;

                // A later item for an already-seen card updates the existing record instead of
                // creating a second payment.
                if (groupedOpenBills.ContainsKey(openPurchase.CardId)) 
                {
                    // already a pay bill transtion for this supplier, re-loaded pay bill transaction
                    // with relevent open bill selected and populate it with the open bill data
                    // (ignoring the possiblity that we might have user entered data in there!)
                    var payBillLine = groupedOpenBills[cardId].DataRecord.Lines.SingleOrDefault(x => x.LineType == PurchaseRegisterType.Purchase && x.PurchaseId == transactionId);

                    // Lines with no TotalOwed keep whatever AppliedAmount they already had.
                    if (payBillLine.TotalOwed.HasValue)
                    {
                        payBillLine.AppliedAmount = payBillLine.TotalOwed.Value;
                    }
                }
                else
                {
                    var payBillController = new PayBillController();
                    // The purchase Id is passed in so the new record starts from this open bill.
                    var entityInfo = new EntityInfo(null, null, EditMode.New, cardId, transactionId);
                    payBillController.InitializeController(_context, entityInfo);
                    payBillController.InvokeInjectDataRecord(payBillController.DataRecord);

                    groupedOpenBills.Add(cardId, payBillController);

                    payBillController.DataRecord.DateOccurred = transactionDate;
                }
            }

            var timeout = new TimeSpan(0, 0, 10, 0);    //  Default timeout 10 minutes
            // Required joins an ambient transaction if one exists; if any save throws, Complete is
            // never reached and disposal rolls every record back.
            using (var ts = new TransactionScope(TransactionScopeOption.Required, timeout))
            {
                foreach (var payBillController in groupedOpenBills.Values)
                {
                    payBillController.SaveChanges(new[] { payBillController.DataRecord });
                }
                ts.Complete();
            }
            // Returns true whenever all records were saved and the scope completed.
            return true;
        }
    }
}

/*
 * Takes a parsed payment statement and turns its matched lines into receive-payment events.
 * OnAfterInitializedController picks up the file path and statement from the entity parameters,
 * and ValidatePaymentFile tallies lines by status. ProcessImportPaymentFile then posts one event
 * per Valid or Paid line inside a single transaction. Default account ids come from
 * Context.DefaultAccounts, and the two line accounts are looked up once and cached in fields.
 */
using System;
using System.Linq;
using System.Transactions;

using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.MPS.ImportAssist;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.MPS.ImportAssist;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using IA = VALNEVIK.Huxley.API.Enums.MPS.ImportAssist;


namespace VALNEVIK.Huxley.UI.Controllers.MPS.ImportAssist
{
    public class ImportAssistResultsController : BaseController
    {
        /// <summary>
        /// These four counters only grow: ValidatePaymentFile adds to them and nothing here resets
        /// them, so calling it twice counts each line twice.
        /// </summary>
        public int InvoiceManualCount { get; set; }
        public int InvoiceOpenCount { get; set; }
        public int InvoiceClosedCount { get; set; }
        public int InvoiceUnknownCount { get; set; }
        public string FileNameandLocation { get; set; }

        public UIPaymentStatement PaymentStatement { get; set; }
        public String PDFPath { get; set; }

        private int? _tradeDebitorsId;
        private int? _depositsCollectedAccountId;

        /// <summary>Initialises the controller timing which occur before the UI is initialized</summary>
        protected override void OnAfterInitializedController()
        {
            // When the first parameter is a string, the second is cast directly to
            // UIPaymentStatement, so callers passing a path must pass the statement right after
            // it.
            if (EntInfo.Parameters != null && EntInfo.Parameters.Count() > 0)
            {
                if ((EntInfo.Parameters[0] is String))
                {
                    FileNameandLocation = (string)EntInfo.Parameters[0];
                    PaymentStatement = (UIPaymentStatement)EntInfo.Parameters[1];
                }
            }
            base.OnAfterInitializedController();
        }

        public void ValidatePaymentFile(UIPaymentStatement uipaymentStatement)
        {
            foreach (UIPaymentStatementLine l in uipaymentStatement.PayStatementLineSummary)
            {
                var pr = l.PaymentStatus;
                // Manual, Valid and Paid each map to their own counter, and every other status
                // lands in InvoiceUnknownCount.
                switch (pr)
                {
                    case IA.PaymentResultType.Manual:
                        InvoiceManualCount++;
                        break;

                    case IA.PaymentResultType.Valid:
                        {
                            InvoiceOpenCount++;
                            break;
                        }
                    case IA.PaymentResultType.Paid:
                        {
                            InvoiceClosedCount++;
                            break;
                        }
                    default:
                        InvoiceUnknownCount++;
                        break;
                }
            }
        }

        /// <summary>Process the Payment file with Management Applications</summary>
        public void ProcessImportPaymentFile(UIPaymentStatement uiPaymentStatement)
        {
            // All inserts commit together: if any line throws before Complete, disposing the scope
            // rolls every event back.
            using (TransactionScope scope = new TransactionScope())
            {
                // First throws InvalidOperationException if the company has no undeposited funds
                // default, which aborts the whole import before any insert.
                int? undepositedBankAccId = GetDetafultUndepositedBankAccountId();

                var defaultPaymentMethod = PaymentMethodService.GetPaymentMethodByDescription("VALNEVIK Pay Services");

                // Manual and unrecognised lines are skipped, and ToList takes a snapshot before
                // the loop starts inserting.
                foreach (var item in uiPaymentStatement.PayStatementLineSummary.Where(line => line.PaymentStatus == IA.PaymentResultType.Valid || line.PaymentStatus == IA.PaymentResultType.Paid).ToList())
                {
                    var receivePaymentEvent = ReceivePaymentEventService.GetNewItem();
                    receivePaymentEvent.DateOccurred = item.PaymentAdjustmentDate;
                    receivePaymentEvent.AccountId = undepositedBankAccId;
                    receivePaymentEvent.CardId = item.CardId;
                    receivePaymentEvent.CategoryId = item.CategoryId;
                    receivePaymentEvent.Memo = uiPaymentStatement.LodgementReference;
                    // The event total is set to the line amount, so when one line is added below,
                    // the line amount and the event amount agree.
                    receivePaymentEvent.Amount.Value = item.Amount;
                    // Invoice payments go against the trade debtors account and order payments
                    // against deposits collected; any other sales type gets an event with no
                    // lines.
                    switch (item.SalesType)
                    {
                        case SaleRegisterType.SaleInvoice:
                            IReceivePaymentToSaleEventLine salesInvoiceEventLine = ReceivePaymentEventService.GetNewSaleEventLine();
                            salesInvoiceEventLine.SaleEventId = item.RecordId;
                            salesInvoiceEventLine.Amount.Value = item.Amount;
                            salesInvoiceEventLine.AccountId = GetTradeDebitorsAccountId();
                            receivePaymentEvent.Lines.Add(salesInvoiceEventLine);
                            break;
                        case SaleRegisterType.SaleOrder:
                            IReceivePaymentToSaleOrderLine salesOrderEventLine = ReceivePaymentEventService.GetNewSaleOrderLine();
                            salesOrderEventLine.SaleOrderId = item.RecordId;
                            salesOrderEventLine.Amount.Value = item.Amount;
                            salesOrderEventLine.AccountId = GetDepositsCollectedAccountId();
                            receivePaymentEvent.Lines.Add(salesOrderEventLine);
                            break;
                    }

                    // Payment details are attached only when the named method exists with a
                    // nonzero id, and the note joins provider type and payment method with a
                    // space.
                    if (defaultPaymentMethod != null && defaultPaymentMethod.Id != 0)
                    {
                        IPaymentDetails paymentDetails = ReceivePaymentEventService.GetNewPaymentDetails();
                        paymentDetails.PaymentMethodId = defaultPaymentMethod.Id;
                        paymentDetails.Notes = item.ProviderType + " " + item.PaymentMethod;
                        receivePaymentEvent.PaymentBankingDetails = paymentDetails;
                    }
                    else
                        receivePaymentEvent.PaymentBankingDetails = null;

                    ReceivePaymentEventService.InsertItem(receivePaymentEvent);
                }

                scope.Complete();
            }
        }

        /// <summary>Receives default Undeposited Account registered in a company</summary>
        private int? GetDetafultUndepositedBankAccountId()
        {
            // Uses the first matching default; this throws if none exists and may return null when
            // that default has no account set.
            return Context.DefaultAccounts.First(x => x.SettingType == DefaultAccountSettingType.UndepositedFundsAccount).AccountId;
        }

        private IReceivePaymentEventService ReceivePaymentEventService
        {
            // Each read calls Context.CreateService, so every use in the loop asks the context for
            // the service again.
            get { return Context.CreateService<IReceivePaymentEventService>(); }
        }

        private IPaymentMethodService PaymentMethodService
        {
            get { return Context.CreateService<IPaymentMethodService>(); }
        }

        private int GetTradeDebitorsAccountId()
        {
            // A null AccountId leaves the field null, so the lookup repeats on the next call and
            // -1 is returned each time; a found id is cached for the controller's life.
            if (_tradeDebitorsId == null)
            {
                _tradeDebitorsId = Context.DefaultAccounts.First(a => a.SettingType == DefaultAccountSettingType.TradeDebitorsAccount).AccountId;
            }

            return _tradeDebitorsId.GetValueOrDefault(-1);
        }

        /// <summary>
        /// Same caching as GetTradeDebitorsAccountId, applied to the deposits collected default
        /// used by sale order lines.
        /// </summary>
        private int GetDepositsCollectedAccountId()
        {
            if (_depositsCollectedAccountId == null)
            {
                _depositsCollectedAccountId = Context.DefaultAccounts.First(a => a.SettingType == DefaultAccountSettingType.DepositsCollectedAccount).AccountId;
            }

            return _depositsCollectedAccountId.GetValueOrDefault(-1);
        }

    }
}

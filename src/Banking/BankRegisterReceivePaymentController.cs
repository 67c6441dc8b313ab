/*
 * Receive-payment version of the bank register controller. It auto-applies payments, exposes the
 * selected customer's receivable balance, and builds a BankRegisterSplitInfo from the amount
 * received. It also gives each newly created record a new event id.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.API.MVP.Bridges;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Model.Facades.CompanyFile.Core;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public class BankRegisterReceivePaymentController : ReceivePaymentController
    {
        public override bool AutoApplyPayments
        {
            get { return true; }
        }

        /// <summary>
        /// LT-3257 Bank register receive payment happens within bank cycle and can not create
        /// new document so the NewEventId is not generated in the web portal and break the
        /// event cycle.  Set the NewEventId in this override to fix the problem.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UIReceivePaymentEvent dataRecord)
        {
            // The base runs first, so the record is fully created before its new event id is set.
            base.OnAfterDataRecordCreated(dataRecord);

            SetNewEventId(dataRecord);
        }

        public decimal? SelectedCustomerARBalance
        {
            get
            {
                // Null when there is no record, no card entity, or no current balance on the card.
                if (DataRecord != null && ((UIBaseTransferEvent)DataRecord).CardEntity != null && ((UIBaseTransferEvent)DataRecord).CardEntity.CurrentBalance != null)
                {
                    return ((UIBaseTransferEvent)DataRecord).CardEntity.CurrentBalance.Value;
                }
                return null;
            }
        }

        public BankRegisterSplitInfo CreateBankRegisterSplitInfo(int accountId)
        {
            // Same shape as the pay-bill version, except that Amount comes from AmountReceived.
            return new BankRegisterSplitInfo
            {
                AccountID = accountId,
                Date = DataRecord.BusinessObject.DateOccurred,
                Amount = DataRecord.AmountReceived,
                CardID = DataRecord.BusinessObject.CardId,
                Memo = DataRecord.BusinessObject.Memo,
                EventId = DataRecord.BusinessObject.EventId
            };
        }

        public void SetPaymentMethod()
        {
            // A payment method id of 0 clears PaymentMethod; when PaymentDetails is null, nothing
            // changes.
            if (DataRecord.PaymentDetails != null && DataRecord.PaymentDetails.PaymentMethodId == 0)
            {
                DataRecord.PaymentMethod = null;
            }
        }
    }
}

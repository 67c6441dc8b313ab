/*
 * Adapts the pay-bill controller for use from the bank register: payments are always auto-applied,
 * the selected supplier's balance is exposed, and the current record can be turned into a
 * BankRegisterSplitInfo for a given account.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.API.MVP.Bridges;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using VALNEVIK.Huxley.UI.Model.Facades.CompanyFile.Core;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public class BankRegisterPayBillController : PayBillController
    {
        public override bool AutoApplyPayments
        {
            get { return true; }
        }

        public decimal? SelectedSupplierAPBalance
        {
            get
            {
                // Null when there is no record or its card is unset; the cast expects DataRecord
                // to be a UIPurchasesEvent.
                if (DataRecord != null && ((UIPurchasesEvent)DataRecord).Card != null)
                {
                    return ((UIPurchasesEvent)DataRecord).Card.CurrentBalance;
                }
                return null;
            }
        }

        public BankRegisterSplitInfo CreateBankRegisterSplitInfo(int accountId)
        {
            // Date, card, memo and event id come from the business object, and the amount comes
            // from AmountPaid on the UI record; DataRecord must be set.
            return new BankRegisterSplitInfo
                       {
                           AccountID = accountId,
                           Date = DataRecord.BusinessObject.DateOccurred,
                           Amount = DataRecord.AmountPaid,
                           CardID = DataRecord.BusinessObject.CardId,
                           Memo = DataRecord.BusinessObject.Memo,
                           EventId = DataRecord.BusinessObject.EventId
                       };
        }

        public override IPayBillEvent GetNewItem()
        {
            // The container is reset first, so base.GetNewItem builds the new item after the
            // reset.
            Context.ResetContainer();
            return base.GetNewItem();
        }
    }
}

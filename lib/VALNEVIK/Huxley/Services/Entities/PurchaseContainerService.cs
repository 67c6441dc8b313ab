/*
 * Builds, without saving, the bill payment for a deposit paid today on a purchase order: one
 * payment from the bank or electronic payment account, holding a single line that applies the
 * amount to the order on the linked deposits paid account.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class PurchaseContainerService : IPurchaseContainerService
    {
        private readonly CompanyFileDatabase _database;

        public PurchaseContainerService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IPayBillEvent CreatePayBillEvent(bool isBank, int bankAccountId, int electronicPaymentAccountId, IPurchaseOrder order, decimal paidToday, decimal paidTodayForeign, string memo, bool setEventId)
        {
            // Exactly zero paid today gives null rather than an empty payment; any other amount,
            // negative included, builds one.
            if (paidToday == 0)
            {
                return null;
            }
            var payments = new PayBillEventService(_database);
            var payment = payments.GetNewItem();
            payment.CardId = order.CardId;
            payment.DateOccurred = order.DateOccurred;
            payment.AccountId = isBank ? bankAccountId : electronicPaymentAccountId;
            // A number is drawn from the chosen account's sequence only when asked for; otherwise
            // EventId stays null.
            payment.EventId = setEventId ? payments.GetNextEventId(payment.AccountId.Value) : null;
            payment.Memo = memo;
            payment.Amount.Value = paidToday;
            payment.AmountForeign = paidTodayForeign;
            var line = payments.GetNewOrderLine();
            line.PurchaseOrderId = order.Id;
            // Null when no deposits paid account is linked.
            line.AccountId = _database.Table<DefaultAccount>().FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.DepositsPaid)?.AccountId;
            line.Amount.Value = paidToday;
            payment.Lines.Add(line);
            return payment;
        }
    }
}

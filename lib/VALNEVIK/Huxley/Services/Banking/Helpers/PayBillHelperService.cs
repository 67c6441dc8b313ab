/*
 * Previews, without saving, the two journal lines a supplier payment would post. It reads only the
 * file's default accounts payable account.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Banking.Helpers
{
    /// <summary>The journal lines the supplier payment a helper object describes would post: its amount credited to the account paid from and debited to payables.</summary>
    public class PayBillHelperService : IPayBillHelperService
    {
        private readonly CompanyFileDatabase _database;

        public PayBillHelperService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<IJournalTransaction> PreviewJournal(IPayBillHelperObject helperObject)
        {
            // This is null when the file has no accounts payable default, and then only the credit
            // line is returned.
            var payables = _database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.AccountsPayable)?.AccountId;
            // Example: a payment of 250 from a bank account gives that account a 250 credit and
            // payables a 250 debit.
            var lines = new List<IJournalTransaction> { Line(helperObject, helperObject.EventAccountId, 0, helperObject.EventAmount) };
            if (payables.HasValue)
            {
                lines.Add(Line(helperObject, payables.Value, helperObject.EventAmount, 0));
            }
            return lines;
        }

        private static JournalTransaction Line(IPayBillHelperObject payment, int accountId, decimal debit, decimal credit)
        {
            // Each line takes the payment's date, memo, card and event id, with the source set to
            // "CD".
            return new JournalTransaction { AccountId = accountId, Date = payment.DateOccurred, Memo = payment.Memo, Src = "CD", IdNumber = payment.EventId, CardId = payment.CardId, Debit = debit, Credit = credit };
        }
    }
}

/*
 * Matches payments posted to the account linked for electronic payments with the electronic
 * payment lines that clear them. Payments reads four kinds of stored events into summary rows.
 * Uncleared subtracts every stored electronic line from its row, keyed by kind and event id.
 * ClearedBy reads one stored payment's lines back as rows. NewLine and TypeOf turn a payment kind
 * into a line class and back, so a line made by NewLine is matched to its row again by TypeOf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Payments made into the electronic clearing account (bill payments, pays, liability payments,
    /// spend money) that no electronic payment has cleared yet; an electronic payment's lines clear
    /// them (a reversed one gives them back).
    /// </summary>
    public static class ElectronicPaymentLines
    {
        /// <summary>
        /// Each kind of payment gets its own line class, which keeps the linked event id in its own
        /// property. None, or any other value, throws before a line is made.
        /// </summary>
        public static ICashPaymentEventElectronicPaymentLine NewLine(ElectronicPaymentTypes type, int eventId, int? accountId, decimal amount)
        {
            ICashPaymentEventElectronicPaymentLine line;
            switch (type)
            {
                case ElectronicPaymentTypes.SupplierPayment: line = new CashPaymentElectronicPaymentFromPayBillLine { PayBillEventId = eventId, AccountId = accountId }; break;
                case ElectronicPaymentTypes.EmployeePayment: line = new CashPaymentElectronicPaymentFromEmployeePaymentLine { EmployeePaymentEventId = eventId, AccountId = accountId }; break;
                case ElectronicPaymentTypes.PaySuperannuation: line = new CashPaymentElectronicPaymentFromPayLiabilityLine { PayLiabilityEventId = eventId, AccountId = accountId }; break;
                case ElectronicPaymentTypes.CashPayment: line = new CashPaymentElectronicPaymentFromCashPaymentLine { CashPaymentEventId = eventId, AccountId = accountId }; break;
                default: throw new ArgumentException("Unknown electronic payment type.", nameof(type));
            }
            // The amount is set through the line's Amount wrapper, which the other methods here
            // also read through Amount.Value.
            line.Amount.Value = amount;
            return line;
        }

        public static ElectronicPaymentTypes TypeOf(ICashPaymentEventElectronicPaymentLine line)
        {
            // Any line that is not one of the three named kinds counts as a cash payment. This
            // mirrors the cases in NewLine, so NewLine(t, ...) gives back t for each of the four
            // kinds.
            return line is ICashPaymentEventElectronicPaymentFromPayBillLine ? ElectronicPaymentTypes.SupplierPayment
                : line is ICashPaymentEventElectronicPaymentFromEmployeePaymentLine ? ElectronicPaymentTypes.EmployeePayment
                : line is ICashPaymentEventElectronicPaymentFromPayLiabilityLine ? ElectronicPaymentTypes.PaySuperannuation
                : ElectronicPaymentTypes.CashPayment;
        }

        /// <summary>Every payment made into the electronic clearing account, at its full amount; none when no account is linked for electronic payments.</summary>
        public static IList<PrepareElectronicPaymentSummary> Payments(CompanyFileDatabase database)
        {
            // The electronic default account is the clearing account. Without one there is nothing
            // to report, and the empty list is returned before any event table is read.
            var accountId = database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.Electronic)?.AccountId;
            if (accountId == null)
            {
                return new List<PrepareElectronicPaymentSummary>();
            }
            var id = accountId.Value;
            // Each event kind keeps its date and amount in its own fields. A liability payment has
            // no single amount, so its row takes the sum of its lines.
            return database.Table<PayBillEvent>().Where(p => p.AccountId == id)
                .Select(p => new PrepareElectronicPaymentSummary { ElectronicPaymentType = ElectronicPaymentTypes.SupplierPayment, BusinessEventId = p.Id, AccountID = id, Date = p.DateOccurred, EventId = p.EventId, Memo = p.Memo, Amount = p.Amount.Value })
                .Concat(database.Table<EmployeePaymentEvent>().Where(p => p.AccountId == id)
                .Select(p => new PrepareElectronicPaymentSummary { ElectronicPaymentType = ElectronicPaymentTypes.EmployeePayment, BusinessEventId = p.Id, AccountID = id, Date = p.PaymentDate, EventId = p.EventId, Memo = p.Memo, Amount = p.Amount }))
                .Concat(database.Table<PayLiability>().Where(p => p.AccountId == id)
                .Select(p => new PrepareElectronicPaymentSummary { ElectronicPaymentType = ElectronicPaymentTypes.PaySuperannuation, BusinessEventId = p.Id, AccountID = id, Date = p.DateOccurred, EventId = p.EventId, Memo = p.Memo, Amount = p.Lines.Sum(l => l.Amount) }))
                .Concat(database.Table<CashPayment>().Where(p => p.AccountId == id)
                .Select(p => new PrepareElectronicPaymentSummary { ElectronicPaymentType = ElectronicPaymentTypes.CashPayment, BusinessEventId = p.Id, AccountID = id, Date = p.DateOccurred, EventId = p.EventId, Memo = p.Memo, Amount = p.PaidAmount }))
                .ToList();
        }

        /// <summary>What is still to be paid out of each payment of the kind (every kind for None): its amount less what electronic payments cleared of it, oldest first.</summary>
        public static IList<IPrepareElectronicPaymentSummary> Uncleared(CompanyFileDatabase database, ElectronicPaymentTypes type)
        {
            // Lines from every stored cash payment are read, because the electronic payments are
            // themselves stored as cash payments that carry these lines.
            var cleared = database.Table<CashPayment>().SelectMany(p => p.Lines).OfType<ICashPaymentEventElectronicPaymentLine>().ToList();
            // None selects every kind; any other value keeps only rows of that kind.
            var rows = Payments(database).Where(s => type == ElectronicPaymentTypes.None || s.ElectronicPaymentType == type).ToList();
            foreach (var row in rows)
            {
                // Rows are new objects built by Payments, so subtracting here changes nothing
                // stored. For example, a bill payment of 500 with cleared lines of 200 and 300
                // comes to 0. A line with a negative amount adds its amount back.
                row.Amount -= cleared.Where(l => TypeOf(l) == row.ElectronicPaymentType && l.LinkedEventId == row.BusinessEventId).Sum(l => l.Amount.Value);
            }
            // Only rows at exactly zero are dropped, so a row cleared beyond its amount stays with
            // a negative remainder. Rows are ordered by date, and then by event id within a day.
            return rows.Where(s => s.Amount != 0).OrderBy(s => s.Date).ThenBy(s => s.EventId).Select(s => (IPrepareElectronicPaymentSummary)s).ToList();
        }

        /// <summary>The payments the stored electronic payment clears, each at the amount its line paid.</summary>
        public static IList<IPrepareElectronicPaymentSummary> ClearedBy(CompanyFileDatabase database, int cashPaymentId)
        {
            // Payments is read in full so that each line can find the row of the event it clears.
            var payment = database.Table<CashPayment>().FirstOrDefault(p => p.Id == cashPaymentId);
            var payments = Payments(database);
            // An unknown payment id gives an empty list. When a line's event is gone, the row
            // falls back to the payment's own date with no event id or memo. The amount is always
            // the line's, not the event's.
            return payment == null ? new List<IPrepareElectronicPaymentSummary>() : payment.Lines.OfType<ICashPaymentEventElectronicPaymentLine>()
                .Select(l => new { Line = l, Row = payments.FirstOrDefault(s => s.ElectronicPaymentType == TypeOf(l) && s.BusinessEventId == l.LinkedEventId) })
                .Select(x => (IPrepareElectronicPaymentSummary)new PrepareElectronicPaymentSummary { ElectronicPaymentType = TypeOf(x.Line), BusinessEventId = x.Line.LinkedEventId, AccountID = x.Line.AccountId ?? 0, Date = x.Row?.Date ?? payment.DateOccurred, EventId = x.Row?.EventId, Memo = x.Row?.Memo, Amount = x.Line.Amount.Value })
                .ToList();
        }
    }
}

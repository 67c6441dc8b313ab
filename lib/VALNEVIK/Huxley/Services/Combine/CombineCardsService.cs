/*
 * Combines two cards of the same type and currency into the primary. After Check passes,
 * CombineCards re-points the card fields of sales, purchases, cash payments and receipts with
 * their templates, activity slips, contact logs, statement emails, jobs, tax codes and items. It
 * then merges the secondary's monthly registers and payroll details into the primary's and keeps
 * at most one picture. Last, it deletes the secondary and saves once. Validate runs the same Check
 * for the screen.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Combine;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Combine
{
    /// <summary>
    /// Merges a secondary card into a primary one of the same kind: the secondary's quotes,
    /// orders, invoices, purchases, payments, receipts, activity slips, contact logs, jobs,
    /// registers, pay history and linked tax codes and items go to the primary, and the
    /// secondary is deleted with its picture and pay details.
    /// </summary>
    public class CombineCardsService : ICombineCardsService
    {
        /// <summary>
        /// Validation code carried by the error for picking the same card twice.
        /// </summary>
        public const int SameCardCode = 4825;

        private readonly CompanyFileDatabase _database;

        public CombineCardsService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public ICardPair GetNewCardPair()
        {
            return new CardPair();
        }

        public ICardPair CombineCards(ICardPair cardPair)
        {
            var errors = Check(cardPair).ToList();
            if (errors.Any())
            {
                throw new HuxleyValidationException(errors);
            }
            var cards = _database.Table<Card>();
            // First cannot fail here because Check has proved both cards exist.
            var primary = cards.First(c => c.Id == cardPair.PrimaryCard.Id);
            var secondary = cards.First(c => c.Id == cardPair.SecondaryCard.Id);
            // Maps the secondary's id to the primary's, and leaves any other id, and null, as it
            // is.
            int? Move(int? id) => id == secondary.Id ? primary.Id : id;

            // Sale events, orders and quotes are walked as one sequence of Sale, so one assignment
            // covers all three tables. Purchases below work the same way.
            foreach (var sale in _database.Table<SaleEvent>().Cast<Sale>().Concat(_database.Table<SaleOrder>()).Concat(_database.Table<SaleQuote>()))
            {
                sale.CardId = Move(sale.CardId);
            }
            foreach (var purchase in _database.Table<PurchaseEvent>().Cast<Purchase>().Concat(_database.Table<PurchaseOrder>()).Concat(_database.Table<PurchaseQuote>()))
            {
                purchase.CardId = Move(purchase.CardId);
            }
            foreach (var payment in _database.Table<CashPayment>())
            {
                payment.CardId = Move(payment.CardId);
            }
            foreach (var template in _database.Table<CashPaymentTemplate>())
            {
                template.CardId = Move(template.CardId);
            }
            foreach (var receipt in _database.Table<CashReceipt>())
            {
                receipt.CardId = Move(receipt.CardId);
            }
            foreach (var template in _database.Table<CashReceiptTemplate>())
            {
                template.CardId = Move(template.CardId);
            }
            foreach (var slip in _database.Table<ActivitySlip>())
            {
                slip.CardId = Move(slip.CardId);
                // The provider id is not nullable. It passes through Move as a nullable value and
                // always comes back non-null, so Value succeeds.
                slip.ProviderCardId = Move(slip.ProviderCardId).Value;
            }
            // Logs and statement emails are filtered first and then set straight to the primary's
            // id.
            foreach (var log in _database.Table<ContactLog>().Where(l => l.CardId == secondary.Id))
            {
                log.CardId = primary.Id;
            }
            foreach (var email in _database.Table<CardStatementEmail>().Where(e => e.CardId == secondary.Id))
            {
                email.CardId = primary.Id;
            }
            foreach (var job in _database.Table<Job>())
            {
                job.CustomerCardId = Move(job.CustomerCardId);
            }
            foreach (var taxCode in _database.Table<TaxCode>())
            {
                taxCode.LinkedCardId = Move(taxCode.LinkedCardId);
            }
            foreach (var item in _database.Table<Item>())
            {
                item.PrimarySupplierId = Move(item.PrimarySupplierId);
            }

            var registers = _database.Table<CardRegister>();
            // The rows are copied to a list because rows are removed in the loop. A year and month
            // the primary lacks is re-pointed. One both have is summed and the secondary's row is
            // removed: 300 and 50 give 350.
            foreach (var register in registers.Where(r => r.CardId == secondary.Id).ToList())
            {
                var kept = registers.FirstOrDefault(r => r.CardId == primary.Id && r.Year == register.Year && r.Month == register.Month);
                if (kept == null)
                {
                    register.CardId = primary.Id;
                    continue;
                }
                kept.Amount += register.Amount;
                registers.Remove(register);
            }

            var payDetails = _database.Table<EmployeePayrollDetails>();
            var secondaryDetails = payDetails.FirstOrDefault(d => d.EmployeeId == secondary.Id);
            var primaryDetails = payDetails.FirstOrDefault(d => d.EmployeeId == primary.Id);
            // The secondary's pay details move whole when the primary has none. When both have
            // them, the secondary's category registers merge into the primary's and the
            // secondary's details are removed.
            if (secondaryDetails != null && primaryDetails == null)
            {
                secondaryDetails.EmployeeId = primary.Id;
            }
            else if (secondaryDetails != null)
            {
                var payRegisters = _database.Table<EmployeePayrollCategoryRegisters>();
                foreach (var register in payRegisters.Where(r => r.EmployeePayrollDetailsId == secondaryDetails.Id).ToList())
                {
                    // Registers match on payroll category and payroll year; an unmatched one is
                    // moved to the primary's details.
                    var kept = payRegisters.FirstOrDefault(r => r.EmployeePayrollDetailsId == primaryDetails.Id && r.PayrollCategoryId == register.PayrollCategoryId && r.PayrollYear == register.PayrollYear);
                    if (kept == null)
                    {
                        register.EmployeePayrollDetailsId = primaryDetails.Id;
                        continue;
                    }
                    // Month amounts are added position by position, with the shorter list padded
                    // with zeros: [10, 20] and [5, 5, 5] give [15, 25, 5].
                    kept.MonthAmounts = Enumerable.Range(0, System.Math.Max(kept.MonthAmounts.Count, register.MonthAmounts.Count))
                        .Select(i => (i < kept.MonthAmounts.Count ? kept.MonthAmounts[i] : 0m) + (i < register.MonthAmounts.Count ? register.MonthAmounts[i] : 0m))
                        .ToList();
                    payRegisters.Remove(register);
                }
                payDetails.Remove(secondaryDetails);
            }

            var images = _database.Table<StoredCardImage>();
            foreach (var image in images.Where(i => i.CardId == secondary.Id).ToList())
            {
                // This is checked on every pass. When the primary has no picture, the first
                // secondary picture moves over; the primary then has one, so any further secondary
                // pictures are removed.
                if (images.Any(i => i.CardId == primary.Id))
                {
                    images.Remove(image);
                }
                else
                {
                    image.CardId = primary.Id;
                }
            }

            // The secondary is deleted last, after every reference has been moved off it.
            cards.Remove(secondary);
            _database.Save();
            // Returns a copy of the saved primary, with no secondary set.
            return new CardPair { PrimaryCard = _database.Copy(primary) };
        }

        public IEnumerable<IValidationResult> Validate(object businessObject, IEnumerable<string> propertyNames)
        {
            var pair = businessObject as ICardPair;
            var names = (propertyNames ?? Enumerable.Empty<string>()).ToList();
            // A non-pair object gives no results. With null or no property names every error is
            // returned, otherwise only those for the named properties.
            return pair == null ? Enumerable.Empty<IValidationResult>() : Check(pair).Where(r => names.Count == 0 || names.Contains(r.PropertyName)).ToList();
        }

        private IEnumerable<IValidationResult> Check(ICardPair pair)
        {
            var cards = _database.Table<Card>();
            // A null card in the pair matches nothing, so it counts as not chosen.
            var primary = cards.FirstOrDefault(c => c.Id == pair.PrimaryCard?.Id);
            var secondary = cards.FirstOrDefault(c => c.Id == pair.SecondaryCard?.Id);
            if (primary == null)
            {
                yield return new ValidationResult(Severity.Error, nameof(ICardPair.PrimaryCard), "Choose the card to keep.");
            }
            if (secondary == null)
            {
                yield return new ValidationResult(Severity.Error, nameof(ICardPair.SecondaryCard), "Choose the card to combine into it.");
            }
            if (primary == null || secondary == null)
            {
                // The remaining rules need both cards.
                yield break;
            }
            if (primary.Id == secondary.Id)
            {
                // This error is filed under PrimaryCard; the type and currency checks below still
                // run.
                yield return new ValidationResult(Severity.Error, nameof(ICardPair.PrimaryCard), "A card cannot be combined with itself.", SameCardCode);
            }
            if (primary.Type != secondary.Type)
            {
                yield return new ValidationResult(Severity.Error, nameof(ICardPair.SecondaryCard), "Only cards of the same type can be combined.");
            }
            if (primary.ForeignCurrencyId != secondary.ForeignCurrencyId)
            {
                yield return new ValidationResult(Severity.Error, nameof(ICardPair.SecondaryCard), "Only cards in the same currency can be combined.");
            }
        }
    }
}

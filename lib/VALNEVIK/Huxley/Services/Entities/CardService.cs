/*
 * Keeps cards (customers, suppliers, employees and personal contacts) through the StoreService
 * base and adds card queries, factories and rules on top of it. The advanced search filters
 * GetAllItems with one optional condition per argument and hands the postcode bounds to
 * InPostcodeRange. New cards are bare Card objects with only their type set. The CopyTo methods
 * retype whatever Database.Copy returns. Validate and ValidateDelete supply the save and delete
 * checks, and OnSaving rebuilds the identifier letters from the card's tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Combine;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class CardService : StoreService<ICard, Card>, ICardService, IIntCardService
    {
        public CardService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>
        /// ToList runs the type filter at once, so the returned list does not grow if employee
        /// cards are added later.
        /// </summary>
        public IEnumerable<ICard> GetAllEmployees() => GetAllItems().Where(c => c.Type == CardType.Employee).ToList();

        /// <summary>
        /// Each argument left null, or empty for strings, drops its condition, and CardType.Any or
        /// Undefined drop the type test, so a call with nothing set returns every card. When a date
        /// is given, cards without that date are excluded: lastContactBefore is strict and
        /// recontactOnOrBefore inclusive. Identifiers match letter by letter, in any order, so "AC"
        /// matches a card with "ABC" but not one with "AB".
        /// </summary>
        public IEnumerable<ICard> GetCardByAdvancedSearch(CardType cardType, DateTime? lastContactBefore, DateTime? recontactOnOrBefore,
            string identifiers, string postcodeFrom, string postcodeTo, int? customListValue1Id, int? customListValue2Id, int? customListValue3Id)
        {
            return GetAllItems().Where(c =>
                (cardType == CardType.Any || cardType == CardType.Undefined || c.Type == cardType) &&
                (lastContactBefore == null || (c.LastContactedDate != null && c.LastContactedDate < lastContactBefore)) &&
                (recontactOnOrBefore == null || (c.RecontactDate != null && c.RecontactDate <= recontactOnOrBefore)) &&
                (string.IsNullOrEmpty(identifiers) || identifiers.All(i => (c.Identifiers ?? string.Empty).Contains(i))) &&
                InPostcodeRange(c, postcodeFrom, postcodeTo) &&
                (customListValue1Id == null || c.CustomList1Id == customListValue1Id) &&
                (customListValue2Id == null || c.CustomList2Id == customListValue2Id) &&
                (customListValue3Id == null || c.CustomList3Id == customListValue3Id)).ToList();
        }

        public bool ItemExists(int id)
        {
            return Records.Any(r => r.Id == id);
        }

        public IAddress GetNewAddress()
        {
            return new Address();
        }

        public IEmployeePayAllocation GetNewEmployeePayAllocation()
        {
            return new PayAllocation();
        }

        /// <summary>
        /// One Card class stands behind all four card interfaces; these factories return unsaved
        /// cards whose only set value is the type.
        /// </summary>
        public ICustomer GetNewCustomer()
        {
            return new Card { Type = CardType.Customer };
        }

        public ISupplier GetNewSupplier()
        {
            return new Card { Type = CardType.Supplier };
        }

        public IEmployee GetNewEmployee()
        {
            return new Card { Type = CardType.Employee };
        }

        public IPersonal GetNewPersonal()
        {
            return new Card { Type = CardType.Personal };
        }

        /// <summary>
        /// A null or empty identifier matches nothing; otherwise the first card whose CardID is
        /// equal under ordinal, case-sensitive comparison goes through Database.Copy.
        /// </summary>
        public ICard GetCardByIdentifier(string identifier)
        {
            return Database.Copy(Records.FirstOrDefault(r => !string.IsNullOrEmpty(identifier) && r.CardID == identifier));
        }

        public ICustomer CopyToCustomer(ICard card)
        {
            return CopyAs(card, CardType.Customer);
        }

        public ISupplier CopyToSupplier(ICard card)
        {
            return CopyAs(card, CardType.Supplier);
        }

        public IEmployee CopyToEmployee(ICard card)
        {
            return CopyAs(card, CardType.Employee);
        }

        public IPersonal CopyToPersonal(ICard card)
        {
            return CopyAs(card, CardType.Personal);
        }

        /// <summary>
        /// The cast throws InvalidCastException unless the card is a Card; the new type is set only
        /// on the object Database.Copy returns, which is not saved here.
        /// </summary>
        private Card CopyAs(ICard card, CardType type)
        {
            var copy = Database.Copy((Card)card);
            copy.Type = type;
            return copy;
        }

        protected override IEnumerable<IValidationResult> Validate(ICard item)
        {
            if (string.IsNullOrWhiteSpace(item.Name) && string.IsNullOrWhiteSpace(item.CompanyName))
            {
                yield return new ValidationResult(Severity.Error, nameof(ICard.Name), "A card needs a name.");
            }
            // The Id test leaves the card's own record out, so re-saving it does not clash with
            // itself; an empty CardID is never checked.
            if (!string.IsNullOrEmpty(item.CardID) && Records.Any(r => r.Id != item.Id && r.CardID == item.CardID))
            {
                yield return new ValidationResult(Severity.Error, nameof(ICard.CardID), "Another card has this card ID.");
            }
            // An employee is paid into bank accounts given by a BSB of six digits and an account number.
            foreach (var details in ((item as IEmployee)?.PayAllocations?.Values ?? Enumerable.Empty<IEmployeePayAllocation>()).Select(a => a.BankingDetails))
            {
                // Hyphens are removed first, so "123-456" becomes six digits and passes, while
                // "12-345" leaves five and fails; a null BankNumber becomes empty and fails. Cards
                // that are not IEmployee, or have no pay allocations, skip these checks.
                var bsb = (details.BankNumber ?? string.Empty).Replace("-", string.Empty);
                if (bsb.Length != 6 || !bsb.All(char.IsDigit))
                {
                    yield return new ValidationResult(Severity.Error, nameof(IBankingDetails.BankNumber), VALNEVIK.Huxley.UI.Resources.Languages.BankingDetails_BsbInvalid);
                }
                if (string.IsNullOrWhiteSpace(details.AccountNumber))
                {
                    yield return new ValidationResult(Severity.Error, nameof(IBankingDetails.AccountNumber), VALNEVIK.Huxley.UI.Resources.Languages.BankingDetails_AccountNumberRequired);
                }
            }
        }

        /// <summary>A card that stored transactions name (a sale's or purchase's card, a payment's payee, a pay's employee, on the record or its lines) cannot be deleted.</summary>
        protected override IEnumerable<IValidationResult> ValidateDelete(ICard item)
        {
            // The anchored pattern matches only properties named exactly CardId or EmployeeId, not
            // longer names that contain them.
            if (StoredReferences.Name(Database.FindAll<IBusinessEventBase>(), new Regex("^(CardId|EmployeeId)$"), item.Id))
            {
                yield return new ValidationResult(Severity.Error, nameof(ICard.Name), "A card used in transactions cannot be deleted.");
            }
        }

        /// <summary>A card stores its identifiers as the letters of its tags, so what reads the letters (the card list, the searches) reads the tags the card was given.</summary>
        protected override void OnSaving(Card record)
        {
            var tags = Database.Table<Tag>();
            // Tag ids with no Tag row give null names and are dropped; the rest are sorted and
            // joined, so tags named "B" and "A" give "AB".
            record.Identifiers = string.Concat(record.Tags.Select(id => tags.FirstOrDefault(t => t.Id == id)?.Name).Where(n => n != null).OrderBy(n => n));
        }

        private static bool InPostcodeRange(ICard card, string from, string to)
        {
            if (string.IsNullOrEmpty(from) && string.IsNullOrEmpty(to))
            {
                return true;
            }
            IAddress address;
            // Only the address under key 1 is read, and a missing address or postal code counts as
            // empty. The comparison is ordinal: with bounds "2000" and "2999", "2500" is in range
            // and "29999" above it. An empty postcode is below "2000" and excluded, but passes
            // when only an upper bound is given.
            var postcode = card.Addresses != null && card.Addresses.TryGetValue(1, out address) ? address?.PostalCode ?? string.Empty : string.Empty;
            return (string.IsNullOrEmpty(from) || string.CompareOrdinal(postcode, from) >= 0) &&
                (string.IsNullOrEmpty(to) || string.CompareOrdinal(postcode, to) <= 0);
        }
    }
}

/*
 * Answers the card file screens' queries over the company file database: cards of a kind, contact
 * logs, balances, amounts past due, addresses and mail-merge rows. Searches go through Cards,
 * which asks CardService's advanced search for every kind (CardType.Any) and then keeps only the
 * kinds that CardTypes maps the numeric search type to. Balances sum the BalanceDue of a card's
 * aged transaction items, and PastDue keeps only items whose due date is before today. Merge rows
 * join the single company settings row with each card's address slots 1 and 2, each split by
 * StreetLines into exactly five lines.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API.Reporting.Reports.Cards;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Reads the light rows of the card file screens.</summary>
    public class PresentationCardFileService : IPresentationCardFileService
    {
        /// <summary>
        /// The one database every query reads; it is set once by the constructor.
        /// </summary>
        private readonly CompanyFileDatabase _database;

        public PresentationCardFileService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<IContactLogSummary> GetContactLogSummaryByCard(int cardId)
        {
            // ToList runs the query before returning, so the caller gets a fixed list and does not
            // re-query on each enumeration.
            return _database.Table<ContactLog>().Where(l => l.CardId == cardId).Select(l => (IContactLogSummary)_database.Copy(l)).ToList();
        }

        /// <summary>The cards of a type as report rows.</summary>
        public IList<IRptCardSummary> GetCardSummaries(CardType cardType)
        {
            // Each row carries only Id, Name and Identifier, in the order the table yields them.
            return _database.Table<Card>().Where(c => c.Type == cardType)
                .Select(c => (IRptCardSummary)new RptCardSummary { Id = c.Id, CardName = c.Name, Identifier = c.Identifier })
                .ToList();
        }

        public bool IsCardExistByType(short cardType)
        {
            // The stored enum is cast to short so it can be compared with the caller's number; a
            // number that no card's type casts to gives false.
            return _database.Table<Card>().Any(c => (short)c.Type == cardType);
        }

        /// <summary>Whether an employee card is of an individual (labour hire is not recorded apart from it).</summary>
        public bool IsEmployeeTypeIndividualLabourHireExist()
        {
            // Any stops at the first individual employee card, so one such card is enough for
            // true.
            return _database.Table<Card>().Any(c => c.Type == CardType.Employee && c.IsIndividual);
        }

        public decimal GetCustomerCurrentlyPastDue(int cardId)
        {
            // Customers and suppliers share PastDue; the card id alone decides whose items are
            // summed.
            return PastDue(cardId);
        }

        public decimal GetCardBalance(int cardId)
        {
            // Every item of the card counts, due or not; a card with no items gives 0, because Sum
            // over no decimals is 0.
            return _database.FindAll<IAgedTransactionItem>().Where(t => t.CardId == cardId).Sum(t => t.BalanceDue);
        }

        public decimal GetSupplierCurrentlyPastDue(int cardId)
        {
            return PastDue(cardId);
        }

        /// <summary>
        /// The merge rows of the given cards: the company's name and ABN, the card's name, its
        /// first address (street lines, city, state, postcode, phones, contact) and second address
        /// (shipping), and what is owed and overdue on its sales or purchases.
        /// </summary>
        public IEnumerable<IPersonalisedLettersCardMergeSummary> GetPersonalisedLettersCardMergeSummary(int[] cardIds)
        {
            // Single reads the company settings row once, and every merge row reuses it.
            var company = _database.Single<CompanySettings>();
            var rows = new List<IPersonalisedLettersCardMergeSummary>();
            // Only cards whose Id is in cardIds give rows, in table order; ids that match no card
            // are skipped, and an id given twice still yields one row.
            foreach (var card in _database.Table<Card>().Where(c => cardIds.Contains(c.Id)))
            {
                // Slot 1 is the main address and slot 2 the shipping one; a missing slot is null,
                // so the ?. reads below leave those fields null.
                var main = Address(card, 1);
                var shipping = Address(card, 2);
                // StreetLines always returns five slots, so indexes 0 to 4 below are safe even
                // when the address is null.
                var mainLines = StreetLines(main);
                var shippingLines = StreetLines(shipping);
                rows.Add(new PersonalisedLettersCardMergeSummary
                {
                    Id = card.Id,
                    Company = company.CompanyName,
                    CompanyABN = company.ABN,
                    CardName = ((ICardSummary)card).CardName,
                    CardIdentifier = card.CardID,
                    Type = card.Type,
                    Address1 = mainLines[0],
                    Address2 = mainLines[1],
                    Address3 = mainLines[2],
                    Address4 = mainLines[3],
                    Address5 = mainLines[4],
                    City1 = main?.City,
                    State1 = main?.State,
                    Post1 = main?.PostalCode,
                    ShippingAddress1 = shippingLines[0],
                    ShippingAddress2 = shippingLines[1],
                    ShippingAddress3 = shippingLines[2],
                    ShippingAddress4 = shippingLines[3],
                    ShippingAddress5 = shippingLines[4],
                    City2 = shipping?.City,
                    State2 = shipping?.State,
                    Post2 = shipping?.PostalCode,
                    Phone1 = main?.Phone01,
                    Phone2 = main?.Phone02,
                    Fax = main?.Fax,
                    Salutation = main?.Salutation,
                    Contact = main?.ContactName,
                    Balance = _database.FindAll<IAgedTransactionItem>().Where(t => t.CardId == card.Id).Sum(t => t.BalanceDue),
                    Overdue = PastDue(card.Id)
                });
            }
            return rows;
        }

        public IEnumerable<ICardSummary> GetCardSummary(short cardType, string postcodeFrom, string postcodeTo, DateTime? lastContactBefore, DateTime? recontactOnOrBefore, string identifiers, int? customListValue1Id, int? customListValue2Id, int? customListValue3Id)
        {
            // Rows are sorted by the ICardSummary CardName, not by the stored Name.
            return Cards(cardType, postcodeFrom, postcodeTo, lastContactBefore, recontactOnOrBefore, identifiers, customListValue1Id, customListValue2Id, customListValue3Id)
                .Select(c => (ICardSummary)c).OrderBy(c => c.CardName).ToList();
        }

        public IEnumerable<ICardSummary> GetCardSummary(short cardType, string lastName, string firstName, string companyName)
        {
            // Individuals match on an exact last name in Name and a first name in Name2, with null
            // counted as empty; other cards match CompanyName, falling back to Name. An empty
            // lastName or companyName matches nothing. Example: lastName "Smith" with firstName
            // null matches an individual whose Name is "Smith" and whose Name2 is null or empty.
            return Cards(cardType, null, null, null, null, null, null, null, null)
                .Where(c => c.IsIndividual ? !string.IsNullOrEmpty(lastName) && c.Name == lastName && (c.Name2 ?? string.Empty) == (firstName ?? string.Empty) : !string.IsNullOrEmpty(companyName) && (c.CompanyName ?? c.Name) == companyName)
                .Select(c => (ICardSummary)c).ToList();
        }

        private IEnumerable<Card> Cards(short cardType, string postcodeFrom, string postcodeTo, DateTime? lastContactBefore, DateTime? recontactOnOrBefore, string identifiers, int? customListValue1Id, int? customListValue2Id, int? customListValue3Id)
        {
            // The caller's short is read as a CardSearchType; CardTypes returns null for types it
            // does not map, which keeps every kind.
            var types = CardTypes((CardSearchType)cardType);
            // The search always asks for every kind and the kind filter runs afterwards. A missing
            // postcodeTo becomes postcodeFrom, so one postcode alone searches a range of that
            // single code.
            return new CardService(_database).GetCardByAdvancedSearch(CardType.Any, lastContactBefore, recontactOnOrBefore, identifiers, postcodeFrom, postcodeTo ?? postcodeFrom, customListValue1Id, customListValue2Id, customListValue3Id)
                .Cast<Card>().Where(c => types == null || types.Contains(c.Type));
        }

        public IEnumerable<IPersonalisedLettersCardSummary> GetPersonalisedLettersCardSummary(short cardType, string postcodeFrom, string postcodeTo, DateTime? lastContactBefore, DateTime? recontactOnOrBefore, string identifiers, int? customListValue1Id, int? customListValue2Id, int? customListValue3Id)
        {
            var cards = Cards(cardType, postcodeFrom, postcodeTo, lastContactBefore, recontactOnOrBefore, identifiers, customListValue1Id, customListValue2Id, customListValue3Id);
            // The name and postcode come through the ICardSummary view of the card, so they match
            // what GetCardSummary sorts and shows.
            return cards.Select(c => (IPersonalisedLettersCardSummary)new PersonalisedLettersCardSummary
            {
                Id = c.Id,
                Type = c.Type,
                CardIdentifier = c.CardID,
                CardName = ((ICardSummary)c).CardName,
                PostalCode = ((ICardSummary)c).PostalCode,
                LastContactedDate = c.LastContactedDate
            }).OrderBy(c => c.CardName).ToList();
        }

        /// <summary>The card kinds a card search type covers; null for all kinds.</summary>
        private static CardType[] CardTypes(CardSearchType searchType)
        {
            // Singular and plural search types, and the Cst variants, map to the same card kind;
            // only CustomersAndSuppliers gives two kinds.
            switch (searchType)
            {
                case CardSearchType.Customer:
                case CardSearchType.Customers:
                    return new[] { CardType.Customer };
                case CardSearchType.Supplier:
                case CardSearchType.Suppliers:
                    return new[] { CardType.Supplier };
                case CardSearchType.Employee:
                case CardSearchType.Employees:
                case CardSearchType.CstEmployee:
                    return new[] { CardType.Employee };
                case CardSearchType.Personal:
                case CardSearchType.CstPersonal:
                    return new[] { CardType.Personal };
                case CardSearchType.CustomersAndSuppliers:
                    return new[] { CardType.Customer, CardType.Supplier };
                default:
                    return null;
            }
        }

        public ICardAddress GetCardAddress(int cardId, int addressIndex)
        {
            var card = _database.Table<Card>().FirstOrDefault(c => c.Id == cardId);
            // An unknown card gives null, and so does an address in the slot that is not an
            // ICardAddress.
            return card == null ? null : Address(card, addressIndex) as ICardAddress;
        }

        private static IAddress Address(Card card, int index)
        {
            IAddress address;
            // A card with no address map, or with no entry at the index, gives null rather than
            // throwing.
            return card.Addresses != null && card.Addresses.TryGetValue(index, out address) ? address : null;
        }

        /// <summary>The street of an address split into its lines, five places filled with none past the last.</summary>
        private static string[] StreetLines(IAddress address)
        {
            var lines = new string[5];
            // CRLF is turned into LF before splitting, so both line endings split the same way; a
            // null address or street gives one empty line.
            var street = (address?.Street ?? string.Empty).Replace("\r\n", "\n").Split('\n');
            // Lines past the fifth are dropped and missing ones stay null. Example: "1 Main
            // St\r\n\r\nUnit 2" gives "1 Main St", null, "Unit 2", null, null.
            for (var i = 0; i < lines.Length && i < street.Length; i++)
            {
                // An empty line is stored as null, not as an empty string.
                lines[i] = street[i].Length == 0 ? null : street[i];
            }
            return lines;
        }

        /// <summary>What is still owed on the card's sales or purchases whose due date has passed.</summary>
        private decimal PastDue(int cardId)
        {
            // Only the date part is compared, so an item due today is not past due, while one due
            // yesterday counts in full.
            return _database.FindAll<IAgedTransactionItem>().Where(t => t.CardId == cardId && t.DueDate.Date < DateTime.Today).Sum(t => t.BalanceDue);
        }
    }
}

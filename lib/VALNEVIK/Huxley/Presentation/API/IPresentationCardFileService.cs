using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API.Reporting.Reports.Cards;

namespace VALNEVIK.Huxley.Presentation.API
{
    public interface IPresentationCardFileService : IServiceBase
    {
        IEnumerable<IContactLogSummary> GetContactLogSummaryByCard(int cardId);
        decimal GetCustomerCurrentlyPastDue(int cardId);
        IList<IRptCardSummary> GetCardSummaries(CardType cardType);
        bool IsCardExistByType(short cardType);
        bool IsEmployeeTypeIndividualLabourHireExist();
        decimal GetSupplierCurrentlyPastDue(int cardId);
        /// <summary>What is still owed on the card's sales or purchases.</summary>
        decimal GetCardBalance(int cardId);
        IEnumerable<IPersonalisedLettersCardMergeSummary> GetPersonalisedLettersCardMergeSummary(int[] cardIds);
        /// <summary>
        /// The cards of the kind (a CardSearchType value) whose first address's postcode lies from
        /// postcodeFrom to postcodeTo (is postcodeFrom when there is no postcodeTo), last contacted before and to be contacted by the dates, with
        /// all the identifier letters and the custom list values given; a criterion not given is
        /// not checked.
        /// </summary>
        /// <summary>The card rows chosen as for GetPersonalisedLettersCardSummary.</summary>
        /// <summary>The cards of that kind (0 for all) of those names: an individual by last and first name, a company by its name.</summary>
        IEnumerable<ICardSummary> GetCardSummary(short cardType, string lastName, string firstName, string companyName);
        IEnumerable<ICardSummary> GetCardSummary(short cardType, string postcodeFrom, string postcodeTo, DateTime? lastContactBefore, DateTime? recontactOnOrBefore, string identifiers, int? customListValue1Id, int? customListValue2Id, int? customListValue3Id);
        IEnumerable<IPersonalisedLettersCardSummary> GetPersonalisedLettersCardSummary(short cardType, string postcodeFrom, string postcodeTo, DateTime? lastContactBefore, DateTime? recontactOnOrBefore, string identifiers, int? customListValue1Id, int? customListValue2Id, int? customListValue3Id);
        /// <summary>The card's address at the given place (1 to 5); null when it has none there.</summary>
        ICardAddress GetCardAddress(int cardId, int addressIndex);
    }
}

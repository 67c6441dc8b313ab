using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    /// <summary>
    /// Holds the advanced search criteria for a contact list. Each card type has its own three
    /// custom-list value ids, and null means that filter is not applied.
    /// </summary>
    public class CardAdvanceFilterSettings : ICardAdvanceFilterSettings
    {
        /// <summary>
        /// The postcode bounds start as empty strings rather than null, so readers can call string
        /// methods on them before any value is set. A setter can still assign null.
        /// </summary>
        private string _postcodeFrom = string.Empty;
        private string _postcodeTo = string.Empty;
        private CardSearchType _cardSearchType;

        /// <summary>
        /// Gets/Sets value for Identifiers(IDs).
        /// </summary>
        public string Identifiers { get; set; }

        /// <summary>
        /// Gets/Sets value for customer CustomListValue1Id.
        /// </summary>
        public int? CustomerCustomListValue1Id { get; set; }

        /// <summary>
        ///  Gets/Sets value for customer CustomListValue2Id.
        /// </summary>
        public int? CustomerCustomListValue2Id { get; set; }

        /// <summary>
        ///  Gets/Sets value for customer CustomListValue3Id.
        /// </summary>
        public int? CustomerCustomListValue3Id { get; set; }

        /// <summary>
        ///  Gets/Sets value for Supplier CustomListValue1Id.
        /// </summary>
        public int? SupplierCustomListValue1Id { get; set; }

        /// <summary>
        ///  Gets/Sets value for Supplier CustomListValue2Id.
        /// </summary>
        public int? SupplierCustomListValue2Id { get; set; }

        /// <summary>
        ///  Gets/Sets value for Supplier CustomListValue3Id.
        /// </summary>
        public int? SupplierCustomListValue3Id { get; set; }

        /// <summary>
        ///  Gets/Sets value for Employee CustomListValue1Id.
        /// </summary>
        public int? EmployeeCustomListValue1Id { get; set; }

        /// <summary>
        ///  Gets/Sets value for Employee CustomListValue2Id.
        /// </summary>
        public int? EmployeeCustomListValue2Id { get; set; }

        /// <summary>
        ///  Gets/Sets value for Employee CustomListValue3Id.
        /// </summary>
        public int? EmployeeCustomListValue3Id { get; set; }

        /// <summary>
        ///  Gets/Sets value for Personal CustomListValue1Id.
        /// </summary>
        public int? PersonalCustomListValue1Id { get; set; }

        /// <summary>
        ///  Gets/Sets value for Personal CustomListValue2Id.
        /// </summary>
        public int? PersonalCustomListValue2Id { get; set; }

        /// <summary>
        ///  Gets/Sets value for Personal CustomListValue3Id.
        /// </summary>
        public int? PersonalCustomListValue3Id { get; set; }

        /// <summary>
        /// Gets/Gets value for CardSearchBy.
        /// </summary>
        public CardSearchType CardSearchBy
        {
            get { return _cardSearchType; }
            set { _cardSearchType = value; }
        }

        /// <summary>
        /// Gets value fo CardType.
        /// </summary>
        public CardType CardType
        {
            // CardType is derived from CardSearchBy on every read and has no setter, so changing
            // CardSearchBy is the only way to change it.
            get
            {
                CardType sType = CardType.Undefined;
                // This maps the search type onto a card type. Any search type not listed here,
                // including the default enum value when it has no case, gives CardType.Undefined.
                switch (CardSearchBy)
                {
                    case CardSearchType.Customer:
                        sType = CardType.Customer;
                        break;
                    case CardSearchType.Supplier:
                        sType = CardType.Supplier;
                        break;
                    case CardSearchType.Employee:
                        sType = CardType.Employee;
                        break;
                    case CardSearchType.Personal:
                        sType = CardType.Personal;
                        break;
                }
                return sType;
            }
        }

        /// <summary>
        /// Gets/Sets value for PostcodeFrom.
        /// </summary>
        public string PostcodeFrom
        {
            get { return _postcodeFrom; }
            set { _postcodeFrom = value; }
        }

        /// <summary>
        /// Gets/Sets value for PostcodeTo.
        /// </summary>
        public string PostcodeTo
        {
            get { return _postcodeTo; }
            set { _postcodeTo = value; }
        }

        /// <summary>
        /// Gets value to fo LastContactBefore.
        /// </summary>
        public DateTime? LastContactBefore { get; set; }

        /// <summary>
        /// Gets value to fo RecontactOnOrBefore.
        /// </summary>
        public DateTime? RecontactOnOrBefore { get; set; }
    }
}

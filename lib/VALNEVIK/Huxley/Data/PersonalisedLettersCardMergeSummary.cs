/*
 * A flat row of merge fields for personalised letters. It holds the company's own name, phone, id,
 * address lines and ABN, then one card's name, postal and shipping addresses, phones, contact,
 * balance and overdue amounts. Every value is a plain string or decimal set by whoever fills the
 * row, and nothing here is computed.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class PersonalisedLettersCardMergeSummary : IPersonalisedLettersCardMergeSummary
    {
        public int Id { get; set; }
        public string Company { get; set; }
        public string CompanyPhone { get; set; }
        public string CompanyId { get; set; }
        /// <summary>
        /// CompanyAdd1 to CompanyAdd4 hold the company address as up to four separate lines.
        /// </summary>
        public string CompanyAdd1 { get; set; }
        public string CompanyAdd2 { get; set; }
        public string CompanyAdd3 { get; set; }
        public string CompanyAdd4 { get; set; }
        public string CardName { get; set; }
        /// <summary>
        /// The card's first address has five lines plus City1, State1 and Post1.
        /// </summary>
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Address4 { get; set; }
        public string Address5 { get; set; }
        public string City1 { get; set; }
        public string State1 { get; set; }
        public string Post1 { get; set; }
        /// <summary>
        /// The shipping address has the same shape, using City2, State2 and Post2.
        /// </summary>
        public string ShippingAddress1 { get; set; }
        public string ShippingAddress2 { get; set; }
        public string ShippingAddress3 { get; set; }
        public string ShippingAddress4 { get; set; }
        public string ShippingAddress5 { get; set; }
        public string City2 { get; set; }
        public string State2 { get; set; }
        public string Post2 { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public string Fax { get; set; }
        public string Salutation { get; set; }
        public string Contact { get; set; }
        /// <summary>
        /// Balance and Overdue are plain decimals and are not derived from each other here.
        /// </summary>
        public decimal Balance { get; set; }
        public decimal Overdue { get; set; }
        public string CardIdentifier { get; set; }
        public string TaxFileNumber { get; set; }
        public string CompanyABN { get; set; }
        public CardType Type { get; set; }
    }
}

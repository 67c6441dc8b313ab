/*
 * Flat, read-only merge row. It holds the company fields, with four address lines, and the card's
 * name with five main address lines and five shipping address lines. It also has phones, contact,
 * balances, tax identifiers and the card Type.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A card with its company and balance details for a personalised letter merge.</summary>
    public interface IPersonalisedLettersCardMergeSummary
    {
        int Id { get; }
        string Company { get; }
        string CompanyPhone { get; }
        string CompanyId { get; }
        string CompanyAdd1 { get; }
        string CompanyAdd2 { get; }
        string CompanyAdd3 { get; }
        string CompanyAdd4 { get; }
        string CardName { get; }
        string Address1 { get; }
        string Address2 { get; }
        string Address3 { get; }
        string Address4 { get; }
        string Address5 { get; }
        string City1 { get; }
        string State1 { get; }
        string Post1 { get; }
        /// <summary>
        /// City2, State2 and Post2 follow the shipping lines, as City1, State1 and Post1 follow the
        /// main address lines.
        /// </summary>
        string ShippingAddress1 { get; }
        string ShippingAddress2 { get; }
        string ShippingAddress3 { get; }
        string ShippingAddress4 { get; }
        string ShippingAddress5 { get; }
        string City2 { get; }
        string State2 { get; }
        string Post2 { get; }
        string Phone1 { get; }
        string Phone2 { get; }
        string Fax { get; }
        string Salutation { get; }
        string Contact { get; }
        /// <summary>
        /// Balance and Overdue are plain decimals, not nullable.
        /// </summary>
        decimal Balance { get; }
        decimal Overdue { get; }
        string CardIdentifier { get; }
        string TaxFileNumber { get; }
        string CompanyABN { get; }
        CardType Type { get; }
    }
}

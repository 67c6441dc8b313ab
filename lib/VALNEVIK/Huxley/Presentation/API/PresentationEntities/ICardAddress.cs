/*
 * Every member is a read-only string: postal parts, three numbered phone slots, fax, email, web
 * address, and a salutation with a contact name.
 */
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>One of a card's addresses, as read for lists.</summary>
    public interface ICardAddress
    {
        string Street { get; }
        string City { get; }
        string State { get; }
        string PostalCode { get; }
        string Country { get; }
        string Phone01 { get; }
        string Phone02 { get; }
        string Phone03 { get; }
        string Fax { get; }
        string Email { get; }
        string WebAddress { get; }
        string Salutation { get; }
        string ContactName { get; }
    }
}

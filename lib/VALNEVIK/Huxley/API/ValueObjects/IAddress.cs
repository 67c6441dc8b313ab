/*
 * A postal address together with its contact details: email, three phones, fax, web address,
 * salutation and contact name.
 */
namespace VALNEVIK.Huxley.API.ValueObjects
{
    public interface IAddress
    {
        string Street { get; set; }
        string City { get; set; }
        string State { get; set; }
        string PostalCode { get; set; }
        string Country { get; set; }
        string Email { get; set; }
        string Phone01 { get; set; }
        string Phone02 { get; set; }
        string Phone03 { get; set; }
        string Fax { get; set; }
        string WebAddress { get; set; }
        string Salutation { get; set; }
        string ContactName { get; set; }
        /// <summary>
        /// An int kept next to the text fields; nothing here limits its range.
        /// </summary>
        int AddressIndex { get; set; }
    }
}

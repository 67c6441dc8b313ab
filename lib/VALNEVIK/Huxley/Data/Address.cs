/*
 * Holds a postal address together with the contact details kept with it: email, three phone
 * numbers, fax, web address, salutation and contact name. AddressIndex numbers this address among
 * several that one record may hold.
 */
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class Address : IAddress, ICardAddress
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string Email { get; set; }
        public string Phone01 { get; set; }
        public string Phone02 { get; set; }
        public string Phone03 { get; set; }
        public string Fax { get; set; }
        public string WebAddress { get; set; }
        public string Salutation { get; set; }
        public string ContactName { get; set; }
        public int AddressIndex { get; set; }
    }
}

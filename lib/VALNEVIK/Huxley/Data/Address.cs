using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.Data
{
    public class Address : IAddress
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string Email { get; set; }
        public string Phone01 { get; set; }
        public int AddressIndex { get; set; }
    }
}

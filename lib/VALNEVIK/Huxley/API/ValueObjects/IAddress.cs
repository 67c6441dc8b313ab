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
        int AddressIndex { get; set; }
    }
}

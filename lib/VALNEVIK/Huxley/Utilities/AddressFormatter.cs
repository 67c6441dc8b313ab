using System.Linq;
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.Utilities
{
    public static class AddressFormatter
    {
        /// <summary>The address as printed: the street, then city, state and postcode on one line, then the country; empty parts are left out.</summary>
        public static string ConvertIAddressToString(IAddress address)
        {
            var town = string.Join(" ", new[] { address.City, address.State, address.PostalCode }.Where(p => !string.IsNullOrWhiteSpace(p)));
            return string.Join(System.Environment.NewLine, new[] { address.Street, town, address.Country }.Where(p => !string.IsNullOrWhiteSpace(p)));
        }
    }
}

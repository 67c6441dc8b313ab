using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.API.ARLive.Extensions
{
    public static class AddressExtensions
    {
        /// <summary>The address as printed on a cheque or pay slip.</summary>
        public static string FullAddress(this IAddress address)
        {
            return AddressFormatter.ConvertIAddressToString(address);
        }
    }
}

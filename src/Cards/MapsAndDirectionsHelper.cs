using System;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    /// <summary>
    /// Maps And Directions helper
    /// CardDataChanged for cards requires additional address fields. The column indexes for these additional fields vary, 
    /// because the list item array does not contain a header for the address field. So the index starts at zero. Since the
    /// The references for some of the fields is to 1 and 2 as opposed to zero and one, just assumed that the indexes were meant 
    /// had been 1 and 2. 
    /// </summary>
    public class MapsAndDirectionsHelper
    {
        /// <summary>
        /// The address columns are read from positions 1 and 2 of the list item array, not 0 and 1.
        /// </summary>
        private const int CardAddress1Indx = 1; 
        private const int CardAddress2Indx = 2;

        private readonly string _address; 

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="address"></param>
        public MapsAndDirectionsHelper(string address)
        {
            _address = address;
        }

        /// <summary>
        /// CardAddress1Index.
        /// </summary>
        public int CardAddress1Index
        {
            get { return CardAddress1Indx; }
        }

        /// <summary>
        /// CardAddress2Index.
        /// </summary>
        public int CardAddress2Index 
        {
            get { return CardAddress2Indx; }
        }

        /// <summary>
        /// Checks if given address is unspecified.
        /// </summary>
        /// <param name="address">Indicates the address string.</param>
        /// <returns>true if address is unspecified else false.</returns>
        public bool IsAddressUnspecified(IAddress address)
        {
            return (address == null) || AddressIsEmpty(address);
        }

        /// <summary>
        /// Checks if both addresses are unspecified.
        /// </summary>
        /// <param name="address1">Indicates the first address string.</param>
        /// <param name="address2">Indicates the second address string.</param>
        /// <returns>true if both addresses are unspecified else false.</returns>
        public bool AreBothAddressesUnspecified(IAddress address1, IAddress address2)
        {
            // An address counts as unspecified when it is null or when all five fields are null or
            // empty. The pairs cover every mix of the two.
            return
                ((address1 == null) && (address2 == null)) ||
                ((address1 == null) && (AddressIsEmpty(address2))) ||
                ((address2 == null) && (AddressIsEmpty(address1))) ||
                ((address1 != null) && (address2 != null) && AddressIsEmpty(address1) && AddressIsEmpty(address2));
        }

        /// <summary>
        /// Creates the full address, from all the address and postalcode fields.
        /// </summary>
        /// <param name="address">the address value object, containing all the elements.</param>
        /// <returns></returns>
        public string CreateFullAddress(IAddress address)
        {
            // The components are appended in the order street, city, state, postal code, country.
            // Address must not be null, because its properties are read without a check.
            string fullAddress = string.Empty;
            AppendAddressComponent(address.Street, ref fullAddress, true);
            AppendAddressComponent(address.City, ref fullAddress, true);
            AppendAddressComponent(address.State, ref fullAddress, true);
            AppendAddressComponent(address.PostalCode, ref fullAddress, true);
            AppendAddressComponent(address.Country, ref fullAddress, false);
            FormatAddress(ref fullAddress);
            return fullAddress;
        }

        /// <summary>
        /// Returns address string.
        /// </summary>
        /// <returns>concatenated address string.</returns>
        public string CreateDirectionFromAddress()
        {
            // This works on a copy, so _address itself keeps its line breaks.
            string address = _address;
            FormatAddress(ref address);
            return address;
        }

        /// <summary>
        /// Create maps url from the passed mapAddress parameter.
        /// </summary>
        /// <param name="mapAddress">The address entered by the user.</param>
        /// <returns>Returns the url for maps.</returns>
        public string CreateMapsUrl(string mapAddress)
        {
            // The URL templates take the address as {0}, and for directions the from address as
            // {0} and the to address as {1}. The addresses are inserted as they are, without URL
            // encoding.
            return string.Format(ApplicationSettings.GoogleMapsUrl, mapAddress);
        }

        /// <summary>
        /// Create the directions url, from the from and to address passed.
        /// </summary>
        /// <param name="fromAddress">The address from which the directions will be computed.</param>
        /// <param name="toAddress">The address to which the directions will be computed.</param>
        /// <returns>Returns the directions url.</returns>
        public string CreateDirectionsUrl(string fromAddress, string toAddress)
        {
            return string.Format(ApplicationSettings.GoogleDirectionsUrl, fromAddress, toAddress);
        }

        /// <summary>
        /// check if the given address is empty.
        /// </summary>
        /// <param name="address">The address value object that holds all the address related fields.</param>
        /// <returns>Returns true if the address is empty, else false.</returns>
        private static bool AddressIsEmpty(IAddress address)
        {
            return
                string.IsNullOrEmpty(address.Street) && string.IsNullOrEmpty(address.City) &&
                string.IsNullOrEmpty(address.State) && string.IsNullOrEmpty(address.PostalCode) &&
                string.IsNullOrEmpty(address.Country);
        }

        /// <summary>
        /// An empty component still appends one space, so gaps remain. For example, Street "1
        /// Main", City null and State "NSW" gives "1 Main  NSW". The appendSpace argument is never
        /// read.
        /// </summary>
        private static void AppendAddressComponent(string component, ref string fullAddress, bool appendSpace)
        {
            if (string.IsNullOrEmpty(component))
            {
                fullAddress = fullAddress + " ";
                return;
            }
            // This adds a separator only when text is already present and does not end in a space,
            // so the address never starts with a space for the first component.
            if (!fullAddress.EndsWith(" ") && !string.IsNullOrEmpty(fullAddress))
                fullAddress = fullAddress + " ";
            fullAddress = fullAddress + component;
        }

        private static void FormatAddress(ref string address)
        {
            // Multi-line street text is joined onto one line by turning each CRLF into a space. A
            // lone LF is kept.
            if (!string.IsNullOrEmpty(address))
                address = address.Replace("\r\n", " ");
        }
    }
}

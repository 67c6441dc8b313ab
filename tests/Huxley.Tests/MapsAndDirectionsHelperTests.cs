/*
 * Checks how MapsAndDirectionsHelper joins an address into the text of a map query and of a
 * directions query, and when it treats an address as empty. The constructor's address is the
 * starting point for directions. Line breaks inside a street become spaces, and every part is
 * followed by a space, which is why the joined text ends in one.
 */
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.Controllers.Cards;
using Xunit;

namespace Huxley.Tests
{
    public class MapsAndDirectionsHelperTests
    {
        [Fact]
        public void MapsHelperJoinsTheAddressIntoTheMapSiteAddress()
        {
            var helper = new MapsAndDirectionsHelper("1 Main St\r\nSydney");
            var address = new Address { Street = "1 Main St\r\nLevel 2", State = "NSW", PostalCode = "2000" };

            var full = helper.CreateFullAddress(address);

            Assert.Equal("1 Main St Level 2 NSW 2000 ", full);
            Assert.Equal("https://maps.google.com/maps?q=" + full, helper.CreateMapsUrl(full));
            Assert.Equal("https://maps.google.com/maps?saddr=1 Main St Sydney&daddr=" + full,
                helper.CreateDirectionsUrl(helper.CreateDirectionFromAddress(), full));
            Assert.False(helper.IsAddressUnspecified(address));
            Assert.True(helper.IsAddressUnspecified(new Address()));
            // A null address and an address with only an empty street both count as unspecified.
            Assert.True(helper.AreBothAddressesUnspecified(null, new Address { Street = "" }));
            Assert.False(helper.AreBothAddressesUnspecified(new Address(), address));
        }
    }
}

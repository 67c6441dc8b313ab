// Stand-in for a contact of the desktop mail program: its fields, kept in its folder's contacts.json.
using System;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.MsOffice.Integration.ExOutlook
{
    public class ExContactItem : IExContactItem
    {
        /// <summary>
        /// A new GUID is set at construction and can be changed. The mail program's ContactItem
        /// differs: its EntryID is read-only and the store assigns it when the item is first saved.
        /// </summary>
        public string EntryID { get; set; } = Guid.NewGuid().ToString("N");
        [JsonIgnore]
        public string File { get; set; }
        public string CustomerID { get; set; }
        public string User1 { get; set; }
        public string User2 { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompanyName { get; set; }
        public string Body { get; set; }
        public string Categories { get; set; }
        public string BusinessAddressStreet { get; set; }
        public string BusinessAddressCity { get; set; }
        public string BusinessAddressState { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string BusinessAddressCountry { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string HomeAddressStreet { get; set; }
        public string HomeAddressCity { get; set; }
        public string HomeAddressState { get; set; }
        public string HomeAddressPostalCode { get; set; }
        public string HomeAddressCountry { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string OtherAddressStreet { get; set; }
        public string OtherAddressCity { get; set; }
        public string OtherAddressState { get; set; }
        public string OtherAddressPostalCode { get; set; }
        public string OtherAddressCountry { get; set; }
        public string OtherTelephoneNumber { get; set; }
        public string OtherFaxNumber { get; set; }
        public string Email1Address { get; set; }
        public string Email2Address { get; set; }
        public string Email3Address { get; set; }
        public string WebPage { get; set; }
        public string Spouse { get; set; }
        public string JobTitle { get; set; }
        public DateTime Anniversary { get; set; } = new DateTime(4501, 1, 1);
        public DateTime Birthday { get; set; } = new DateTime(4501, 1, 1);
        public Gender Gender { get; set; }

        public void Save() => ExItems.Save(this);
    }
}

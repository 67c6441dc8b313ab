/*
 * Declares the contact properties that SynchroniseCards reads and writes. Its field map reaches
 * them by name through reflection, so renaming a property here breaks that map at run time.
 */
using System;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.MsOffice.Integration.ExOutlook
{
    /// <summary>A contact of the mail program's contact folder; a birthday or anniversary of 4501-01-01 is none.</summary>
    public interface IExContactItem
    {
        /// <summary>
        /// Holds the card's record id as text; it is the first thing used to find a card's contact.
        /// </summary>
        string CustomerID { get; set; }
        /// <summary>
        /// Holds the card ID, or the default identifier, and is the fallback match when the record
        /// id finds nothing.
        /// </summary>
        string User1 { get; set; }
        /// <summary>
        /// Holds the kind-of-card code, such as CUST.
        /// </summary>
        string User2 { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        string CompanyName { get; set; }
        string Body { get; set; }
        /// <summary>
        /// Holds tag names and, with the default-folder setting, the kind-of-card label.
        /// </summary>
        string Categories { get; set; }
        string BusinessAddressStreet { get; set; }
        string BusinessAddressCity { get; set; }
        string BusinessAddressState { get; set; }
        string BusinessAddressPostalCode { get; set; }
        string BusinessAddressCountry { get; set; }
        string BusinessTelephoneNumber { get; set; }
        string Business2TelephoneNumber { get; set; }
        string BusinessFaxNumber { get; set; }
        string MobileTelephoneNumber { get; set; }
        string HomeAddressStreet { get; set; }
        string HomeAddressCity { get; set; }
        string HomeAddressState { get; set; }
        string HomeAddressPostalCode { get; set; }
        string HomeAddressCountry { get; set; }
        string HomeTelephoneNumber { get; set; }
        string OtherAddressStreet { get; set; }
        string OtherAddressCity { get; set; }
        string OtherAddressState { get; set; }
        string OtherAddressPostalCode { get; set; }
        string OtherAddressCountry { get; set; }
        string OtherTelephoneNumber { get; set; }
        string OtherFaxNumber { get; set; }
        string Email1Address { get; set; }
        string Email2Address { get; set; }
        string Email3Address { get; set; }
        string WebPage { get; set; }
        string Spouse { get; set; }
        string JobTitle { get; set; }
        /// <summary>
        /// SynchroniseCards writes NoDate here, and to Birthday, when it has no date to give.
        /// </summary>
        DateTime Anniversary { get; set; }
        DateTime Birthday { get; set; }
        Gender Gender { get; set; }
        /// <summary>Writes the contact to its folder.</summary>
        void Save();
    }
}

/*
 * Copies accounting cards into mail-program contacts and finds them again. Fields builds a map
 * from contact property name to text for a card. Write sets those properties by reflection, then
 * the custom fields and employee payroll details, then the record id, and saves; IsConflict
 * compares the same map against an existing contact. Folder picks the root contacts folder or a
 * named subfolder, and GetContactItem searches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.MsOffice.Integration.ExOutlook;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.MsOffice.Integration.OutlookSync
{
    /// <summary>
    /// Writes cards to contacts: each kind of card in a folder of its own under the default contacts
    /// folder, or with the default-folder setting in that folder with its kind among the contact's
    /// categories. A contact keeps its card's record id and card ID, by which the card's contact is
    /// found again; each custom-field setting names the contact field that custom field goes to.
    /// </summary>
    public class SynchroniseCards : ISynchroniseCards
    {
        /// <summary>
        /// This order decides GetCardType's search; each entry is tried by its label and by its
        /// code.
        /// </summary>
        private static readonly CardType[] CardTypes = { CardType.Customer, CardType.Supplier, CardType.Employee, CardType.Personal };
        private static readonly string[] CustomFieldSettings = { IntegrationResrc.Outlook_Settings_CustomField1, IntegrationResrc.Outlook_Settings_CustomField2, IntegrationResrc.Outlook_Settings_CustomField3 };
        /// <summary>
        /// Written to date properties of the contact when there is no date to give.
        /// </summary>
        private static readonly DateTime NoDate = new DateTime(4501, 1, 1);
        private readonly IExMAPIFolder _contacts;
        /// <summary>
        /// Holds three empty slots until setCustomisedUserProperty runs, so Write skips custom
        /// fields before then.
        /// </summary>
        private IUserPropertyString[] _customFields = new IUserPropertyString[3];
        private IUserPropertyBool _defaultFolder;

        public SynchroniseCards(IUIProductProfile productProfile, IExMAPIFolder contacts)
        {
            _contacts = contacts;
        }

        public string DefaultCardIdentifier { get; set; }
        public IIntEmployeePayrollDetailsService IntEmployeePayrollDetailsService { get; set; }
        public IIntEmploymentClassificationService IntEmploymentClassificationService { get; set; }
        public ITagService IntTagService { get; set; }

        /// <summary>
        /// True only when the setting has the expected name and a Value of true; a null Value
        /// counts as false.
        /// </summary>
        private bool InDefaultFolder => _defaultFolder != null && _defaultFolder.Name == IntegrationResrc.Outlook_Settings_DefaultFolder && _defaultFolder.Value == true;

        public void setCustomisedUserProperty(IUserPropertyString customField1, IUserPropertyString customField2, IUserPropertyString customField3, IUserPropertyBool defaultFolder)
        {
            _customFields = new[] { customField1, customField2, customField3 };
            _defaultFolder = defaultFolder;
        }

        /// <summary>
        /// With the default-folder setting every name maps to the root folder; otherwise only an
        /// empty name does. A null from GetFolder is what FolderExists reports as a missing folder.
        /// </summary>
        private IExMAPIFolder Folder(string folderName) => InDefaultFolder || string.IsNullOrEmpty(folderName) ? _contacts : _contacts.GetFolder(folderName);

        public bool FolderExists(string folderName) => Folder(folderName) != null;

        /// <summary>
        /// Always adds under the root folder, whatever the default-folder setting says.
        /// </summary>
        public void CreateOutlookFolder(string folderName) => _contacts.AddFolder(folderName);

        public bool ItemExists(IIntCard card) => ItemExists(card, null);

        public bool ItemExists(IIntCard card, string folderName) => GetContactItem(card, folderName) != null;

        /// <summary>The contact keeping the card's record id; else one keeping its card ID.</summary>
        public IExContactItem GetContactItem(IIntCard card, string folderName)
        {
            // A missing folder gives an empty list, so the lookup returns null.
            var contacts = Folder(folderName)?.Items.ToList() ?? new List<IExContactItem>();
            // The record id wins: card 42 matches a contact whose CustomerID is 42 before any
            // contact sharing its card ID, and a card without an identifier matches by record id
            // only.
            return contacts.FirstOrDefault(c => c.CustomerID == card.Id.ToString())
                ?? contacts.FirstOrDefault(c => !string.IsNullOrEmpty(card.Identifier) && c.User1 == card.Identifier);
        }

        public void AddCardToOutlook(IIntCard card) => AddCardToOutlook(card, null);

        /// <summary>
        /// Adds a blank contact to the chosen folder and fills it through Write.
        /// </summary>
        public void AddCardToOutlook(IIntCard card, string folderName) => Write(card, Folder(folderName).Items.Add());

        /// <summary>
        /// Rewrites the contact that GetContactItem finds, so the matching rules are the same as
        /// for ItemExists.
        /// </summary>
        public void UpdateCardToOutlook(IIntCard card, string folderName) => Write(card, GetContactItem(card, folderName));

        public IExItems GetContactsFromOutlook(string folderName) => Folder(folderName).Items;

        /// <summary>
        /// Only stamps the record id and saves; no other detail is written.
        /// </summary>
        public void UpdateRecordIdToContact(IExContactItem contact, ICard card)
        {
            contact.CustomerID = card.Id.ToString();
            contact.Save();
        }

        /// <summary>Whether a detail the card writes to its contact differs from the contact's.</summary>
        public bool IsConflict(IIntCard card, IExContactItem contact)
        {
            // Compares only the Fields map, treating null and empty as equal; custom fields and
            // payroll details are not compared, so a change found only there is no conflict.
            return Fields(card).Any(f => (f.Value ?? string.Empty) != ((string)typeof(IExContactItem).GetProperty(f.Key).GetValue(contact) ?? string.Empty));
        }

        /// <summary>The names of the card's tags, and with the default folder the kind of card.</summary>
        public string categories(ICard card)
        {
            // Without a tag service the list starts empty. For example, tags North and VIP on a
            // customer in the default folder give North, VIP, Customers, with the tags in the
            // service's order.
            var names = IntTagService?.GetAllItems().Where(t => card.Tags.Contains(t.Id)).Select(t => t.Name).ToList() ?? new List<string>();
            if (InDefaultFolder)
            {
                names.Add(GetOutlookCardType(card.Type));
            }
            return string.Join(", ", names);
        }

        /// <summary>
        /// Accepts either form: CUST and Customers both give Customer, and anything else gives
        /// Unknown.
        /// </summary>
        public CardType GetCardType(string outlookType) => CardTypes.Where(t => GetOutlookCardType(t) == outlookType || TypeCode(t) == outlookType).DefaultIfEmpty(CardType.Unknown).First();

        public string GetOutlookCardType(CardType cardType)
        {
            switch (cardType)
            {
                case CardType.Customer: return IntegrationResrc.Outlook_Type_CUSTTYPE_Text;
                case CardType.Supplier: return IntegrationResrc.Outlook_Type_VENDTYPE_Text;
                case CardType.Employee: return IntegrationResrc.Outlook_Type_EMPTYPE_Text;
                case CardType.Personal: return IntegrationResrc.Outlook_Type_PERSTYPE_Text;
                default: return string.Empty;
            }
        }

        private static string TypeCode(CardType cardType)
        {
            switch (cardType)
            {
                case CardType.Customer: return IntegrationResrc.Outlook_Type_CUSTTYPE;
                case CardType.Supplier: return IntegrationResrc.Outlook_Type_VENDTYPE;
                case CardType.Employee: return IntegrationResrc.Outlook_Type_EMPTYPE;
                case CardType.Personal: return IntegrationResrc.Outlook_Type_PERSTYPE;
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Joins the kind label, the card ID and the names; a company leaves the last field empty,
        /// as in Suppliers,ID,CompanyName, with a trailing comma.
        /// </summary>
        public string GenLogString(ICard card) => string.Join(",", GetOutlookCardType(card.Type), card.Identifier, card.IsIndividual ? card.Name : card.CompanyName, card.IsIndividual ? card.Name2 : null);

        /// <summary>
        /// Uses the same layout as the card string without the kind: the company name, or else the
        /// last name followed by the first name.
        /// </summary>
        public string GenLogString(IExContactItem contact) => string.Join(",", contact.User1, contact.CompanyName ?? contact.LastName, contact.CompanyName == null ? contact.FirstName : null);

        /// <summary>The contact's details the card gives, by contact property; an employee's main address is the home one.</summary>
        private Dictionary<string, string> Fields(IIntCard card)
        {
            // Addresses are looked up by position: 1 is the main address, 2 the other one, and 3
            // only supplies Email3Address.
            var main = Address(card, 1);
            var other = Address(card, 2);
            // The key prefix picks the contact's address group, so an employee gets
            // HomeAddressCity and other cards get BusinessAddressCity. Every key must name an
            // IExContactItem property, since Write and IsConflict fetch it by reflection.
            var place = card.Type == CardType.Employee ? "Home" : "Business";
            // Keys must stay unique, because a Dictionary initializer throws on a repeated key.
            var fields = new Dictionary<string, string>
            {
                { nameof(IExContactItem.User1), string.IsNullOrEmpty(card.Identifier) ? DefaultCardIdentifier : card.Identifier },
                { nameof(IExContactItem.User2), TypeCode(card.Type) },
                { nameof(IExContactItem.Body), string.IsNullOrEmpty(card.Notes) ? null : IntegrationResrc.Outlook_Notes_Field + Environment.NewLine + card.Notes },
                { nameof(IExContactItem.Categories), categories(card) },
                { nameof(IExContactItem.LastName), card.IsIndividual ? card.Name : null },
                { nameof(IExContactItem.FirstName), card.IsIndividual ? card.Name2 : null },
                { nameof(IExContactItem.CompanyName), card.IsIndividual ? null : card.CompanyName ?? card.Name },
                { place + "AddressStreet", main?.Street },
                { place + "AddressCity", main?.City },
                { place + "AddressState", main?.State },
                { place + "AddressPostalCode", main?.PostalCode },
                { place + "AddressCountry", main?.Country },
                { place + "TelephoneNumber", main?.Phone01 },
                { nameof(IExContactItem.BusinessFaxNumber), main?.Fax },
                { nameof(IExContactItem.Email1Address), main?.Email },
                { nameof(IExContactItem.WebPage), main?.WebAddress },
                { nameof(IExContactItem.OtherAddressStreet), other?.Street },
                { nameof(IExContactItem.OtherAddressCity), other?.City },
                { nameof(IExContactItem.OtherAddressState), other?.State },
                { nameof(IExContactItem.OtherAddressPostalCode), other?.PostalCode },
                { nameof(IExContactItem.OtherAddressCountry), other?.Country },
                { nameof(IExContactItem.OtherTelephoneNumber), other?.Phone01 },
                { nameof(IExContactItem.OtherFaxNumber), other?.Phone03 },
                { nameof(IExContactItem.Email2Address), other?.Email },
                { nameof(IExContactItem.Email3Address), Address(card, 3)?.Email }
            };
            // Employees put Phone02 on the mobile; other cards put it on the second business phone
            // and put Phone03 on the mobile.
            if (card.Type == CardType.Employee)
            {
                fields.Add(nameof(IExContactItem.MobileTelephoneNumber), main?.Phone02);
            }
            else
            {
                fields.Add(nameof(IExContactItem.Business2TelephoneNumber), main?.Phone02);
                fields.Add(nameof(IExContactItem.MobileTelephoneNumber), main?.Phone03);
            }
            return fields;
        }

        private static IAddress Address(ICard card, int index)
        {
            IAddress address = null;
            // TryGetValue leaves the address null when the position is missing, and a card without
            // addresses also gives null, so each field access in Fields uses ?.
            card.Addresses?.TryGetValue(index, out address);
            return address;
        }

        /// <summary>Writes the card's details, its custom fields, an employee's payroll details and its record id to the contact and saves it.</summary>
        private void Write(IIntCard card, IExContactItem contact)
        {
            // Sets every mapped field, so a null value clears the contact's old detail.
            foreach (var field in Fields(card))
            {
                typeof(IExContactItem).GetProperty(field.Key).SetValue(contact, field.Value);
            }
            // Custom field slots 0 to 2 are matched against the CustomFieldValues entries with the
            // same Index.
            for (var index = 0; index < 3; index++)
            {
                var setting = _customFields[index];
                var value = card.CustomFieldValues.FirstOrDefault(v => v.Index == index)?.Value;
                // A slot counts only if its setting has the expected name and a value other than
                // Categories; a value that names no contact property gives null, and the slot is
                // skipped.
                var property = setting != null && setting.Name == CustomFieldSettings[index] && setting.Value != IntegrationResrc.Outlook_Field_Categories ? typeof(IExContactItem).GetProperty(setting.Value ?? string.Empty) : null;
                DateTime date;
                // Date properties get the parsed value or NoDate, so text that doesn't parse in a
                // field mapped to Anniversary gives NoDate; other properties get the raw text.
                // This runs after the mapped fields, so it can overwrite them.
                property?.SetValue(contact, property.PropertyType != typeof(DateTime) ? value : (object)(DateTime.TryParse(value, out date) ? date : NoDate));
            }
            // Payroll details are looked up only for employees, and only when the service is set.
            var details = card.Type == CardType.Employee ? IntEmployeePayrollDetailsService?.GetEmployeePayrollDetailsByEmployee(card.Id) : null;
            if (details != null)
            {
                // Written after the custom fields, so these win over a custom field mapped to
                // Birthday or JobTitle.
                contact.Birthday = details.DateOfBirth ?? NoDate;
                contact.Gender = details.EmployeeGender;
                contact.JobTitle = details.EmploymentClassificationId == null ? null : IntEmploymentClassificationService?.GetItemById(details.EmploymentClassificationId.Value)?.Description;
            }
            // The record id goes last, just before saving, so GetContactItem can find the stored
            // contact on its next search.
            contact.CustomerID = card.Id.ToString();
            contact.Save();
        }
    }
}

/*
 * Declares the card-to-contact operations that SynchroniseCards implements. Callers pass the
 * settings through setCustomisedUserProperty and set the service properties before writing cards:
 * custom fields, default-folder placement, tags and employee payroll details are read from them
 * while writing, and are skipped without them.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.MsOffice.Integration.ExOutlook;

namespace VALNEVIK.Huxley.MsOffice.Integration.OutlookSync
{
    /// <summary>Writes cards to the contacts of the mail program's contact folders and finds the contact of a card.</summary>
    public interface ISynchroniseCards
    {
        string DefaultCardIdentifier { get; set; }
        IIntEmployeePayrollDetailsService IntEmployeePayrollDetailsService { get; set; }
        IIntEmploymentClassificationService IntEmploymentClassificationService { get; set; }
        ITagService IntTagService { get; set; }
        /// <summary>
        /// Takes the three custom-field settings and the default-folder setting; a setting whose
        /// Name isn't the expected one is ignored.
        /// </summary>
        void setCustomisedUserProperty(IUserPropertyString customField1, IUserPropertyString customField2, IUserPropertyString customField3, IUserPropertyBool defaultFolder);
        bool IsConflict(IIntCard card, IExContactItem contact);
        bool FolderExists(string folderName);
        void CreateOutlookFolder(string folderName);
        /// <summary>
        /// The overloads without a folder name use the root contacts folder.
        /// </summary>
        bool ItemExists(IIntCard card);
        bool ItemExists(IIntCard card, string folderName);
        IExContactItem GetContactItem(IIntCard card, string folderName);
        void AddCardToOutlook(IIntCard card);
        void AddCardToOutlook(IIntCard card, string folderName);
        void UpdateCardToOutlook(IIntCard card, string folderName);
        IExItems GetContactsFromOutlook(string folderName);
        void UpdateRecordIdToContact(IExContactItem contact, ICard card);
        string categories(ICard card);
        CardType GetCardType(string outlookType);
        string GetOutlookCardType(CardType cardType);
        string GenLogString(ICard card);
        string GenLogString(IExContactItem contact);
    }
}

/*
 * Facade over a card's contact log entry. The contact date, contact, notes and optional recontact
 * date are each read from the entity and written straight back to it. A change notice follows
 * every write, even of the same value. Nothing is validated, so a recontact date earlier than the
 * contact date is kept as given.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UIContactLog : UIEntity<IContactLog>
    {
        public UIContactLog()
        {
        }

        public UIContactLog(IContactLog contactLog) : base(contactLog)
        {
        }

        public DateTime ContactDate
        {
            get { return BusinessObject.ContactDate; }
            set { BusinessObject.ContactDate = value; OnPropertyChanged(nameof(ContactDate)); }
        }

        public string Contact
        {
            get { return BusinessObject.Contact; }
            set { BusinessObject.Contact = value; OnPropertyChanged(nameof(Contact)); }
        }

        public string Notes
        {
            get { return BusinessObject.Notes; }
            set { BusinessObject.Notes = value; OnPropertyChanged(nameof(Notes)); }
        }

        public DateTime? RecontactDate
        {
            get { return BusinessObject.RecontactDate; }
            set { BusinessObject.RecontactDate = value; OnPropertyChanged(nameof(RecontactDate)); }
        }
    }
}

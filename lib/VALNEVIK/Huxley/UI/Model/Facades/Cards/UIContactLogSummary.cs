/*
 * Read-only row of a contact log list that passes each property straight through to the wrapped
 * summary, copying and caching nothing; RecontactDate is null when the summary holds none.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UIContactLogSummary : UIObject<IContactLogSummary>
    {
        public UIContactLogSummary()
        {
        }

        public UIContactLogSummary(IContactLogSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;

        public DateTime ContactDate => BusinessObject.ContactDate;

        public string Contact => BusinessObject.Contact;

        public string Notes => BusinessObject.Notes;

        public DateTime? RecontactDate => BusinessObject.RecontactDate;
    }
}

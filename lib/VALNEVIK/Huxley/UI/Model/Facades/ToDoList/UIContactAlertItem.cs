/*
 * Wraps a contact alert row for a to-do grid. Every field reads through to the row. Only Checked
 * is local state, and it raises PropertyChanged so the grid and any command working on ticked rows
 * see the change.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.ToDoList
{
    /// <summary>A contact to get back to, ticked to remove its alert.</summary>
    public class UIContactAlertItem : UIObject<IContactAlertList>
    {
        /// <summary>
        /// Starts false and is not stored in the business object, so the tick resets whenever a new
        /// wrapper is built.
        /// </summary>
        private bool _checked;

        public UIContactAlertItem()
        {
        }

        public UIContactAlertItem(IContactAlertList row) : base(row)
        {
        }

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        public int Id => BusinessObject.Id;

        public int CardId => BusinessObject.CardId;

        public string CardName => BusinessObject.CardName;

        public DateTime ContactDate => BusinessObject.ContactDate;

        public DateTime RecontactDate => BusinessObject.RecontactDate;

        public string Notes => BusinessObject.Notes;
    }
}

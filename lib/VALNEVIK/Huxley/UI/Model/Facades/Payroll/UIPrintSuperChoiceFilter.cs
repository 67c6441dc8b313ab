/*
 * Holds the choices for printing superannuation choice letters: the card, the card the screen was
 * opened for, three custom list values, the identifiers, and whether inactive employees are
 * included. Every choice writes through to a filter object created by the constructor and raises a
 * change notice. Custom list values are stored as ids and looked up in the Context when read.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CustomLists;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    /// <summary>The employees superannuation choice letters are asked for.</summary>
    public class UIPrintSuperChoiceFilter : UIObject<IUIPrintSuperChoiceFilter>
    {
        /// <summary>
        /// The only constructor, so every instance starts from a new filter object.
        /// </summary>
        public UIPrintSuperChoiceFilter() : base(new PrintSuperChoiceFilter())
        {
        }

        public int? CardId
        {
            get { return BusinessObject.CardId; }
            set { BusinessObject.CardId = value; OnPropertyChanged(nameof(CardId)); }
        }

        /// <summary>The employee the screen was opened for.</summary>
        public int? InitialCardId
        {
            get { return BusinessObject.InitialCardId; }
            set { BusinessObject.InitialCardId = value; OnPropertyChanged(nameof(InitialCardId)); }
        }

        public UICustomListValue CustomList1Value
        {
            get { return CustomListValue(BusinessObject.CustomList1ValueId); }
            // Only the id is stored; clearing the value stores a null id.
            set { BusinessObject.CustomList1ValueId = value?.Id; OnPropertyChanged(nameof(CustomList1Value)); }
        }

        public UICustomListValue CustomList2Value
        {
            get { return CustomListValue(BusinessObject.CustomList2ValueId); }
            set { BusinessObject.CustomList2ValueId = value?.Id; OnPropertyChanged(nameof(CustomList2Value)); }
        }

        public UICustomListValue CustomList3Value
        {
            get { return CustomListValue(BusinessObject.CustomList3ValueId); }
            set { BusinessObject.CustomList3ValueId = value?.Id; OnPropertyChanged(nameof(CustomList3Value)); }
        }

        public string Identifiers
        {
            get { return BusinessObject.Identifiers; }
            set { BusinessObject.Identifiers = value; OnPropertyChanged(nameof(Identifiers)); }
        }

        public bool IncludeInactiveEmployees
        {
            get { return BusinessObject.IncludeInactiveEmployees; }
            set { BusinessObject.IncludeInactiveEmployees = value; OnPropertyChanged(nameof(IncludeInactiveEmployees)); }
        }

        private UICustomListValue CustomListValue(int? id)
        {
            ICustomListValue value;
            // Gives null when the id is empty, no Context is attached, or the Context has no such
            // value.
            return id.HasValue && Context != null && Context.TryGetReferenceObject(id.Value, out value) ? BuildUIObject<ICustomListValue, UICustomListValue>(value) : null;
        }
    }
}

using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.CustomLists
{
    public class UICustomListValue : UIEntity<ICustomListValue>
    {
        public UICustomListValue()
        {
        }

        public UICustomListValue(ICustomListValue value) : base(value)
        {
        }

        /// <summary>The custom list the value belongs to.</summary>
        public UICustomList ParentCustomList
        {
            get
            {
                ICustomList list;
                return Context != null && Context.TryGetReferenceObject(BusinessObject.CustomListId, out list) ? BuildUIObject<ICustomList, UICustomList>(list) : null;
            }
        }

        public string Name
        {
            get { return BusinessObject.Name; }
            set { BusinessObject.Name = value; OnPropertyChanged(nameof(Name)); }
        }

        /// <summary>A value shows as its name (in a list's column of a card's value).</summary>
        public override string ToString() => Name;
    }
}

/*
 * Wraps a custom list entity. Its type and index are read-only and come from the entity; the name
 * is editable, and each change is reported under Name.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.CustomLists
{
    public class UICustomList : UIEntity<ICustomList>
    {
        public UICustomList()
        {
        }

        public UICustomList(ICustomList list) : base(list)
        {
        }

        public CustomListType Type => BusinessObject.Type;

        /// <summary>Which of the three lists of its kind this is, from 0.</summary>
        public int ListIndex => BusinessObject.Index;

        public string Name
        {
            get { return BusinessObject.Name; }
            set { BusinessObject.Name = value; OnPropertyChanged(nameof(Name)); }
        }
    }
}

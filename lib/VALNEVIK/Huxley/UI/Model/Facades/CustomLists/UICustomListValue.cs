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

        public string Name
        {
            get { return BusinessObject.Name; }
            set { BusinessObject.Name = value; OnPropertyChanged(nameof(Name)); }
        }
    }
}

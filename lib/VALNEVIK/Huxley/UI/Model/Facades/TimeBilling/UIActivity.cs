using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.TimeBilling
{
    public class UIActivity : UIEntity<IActivity>
    {
        public UIActivity()
        {
        }

        public UIActivity(IActivity activity) : base(activity)
        {
        }

        public string ActivityID
        {
            get { return BusinessObject.Identifier; }
            set { BusinessObject.Identifier = value; OnPropertyChanged(nameof(ActivityID)); }
        }

        public string Name
        {
            get { return BusinessObject.Name; }
            set { BusinessObject.Name = value; OnPropertyChanged(nameof(Name)); }
        }
    }
}

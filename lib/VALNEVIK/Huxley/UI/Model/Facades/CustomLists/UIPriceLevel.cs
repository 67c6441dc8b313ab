/*
 * Wraps a price level entity so its name can be edited. Each change is written to the entity and
 * reported under Name, which UICustomListAndFieldsFlat forwards.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.CustomLists
{
    public class UIPriceLevel : UIEntity<IPriceLevel>
    {
        public UIPriceLevel()
        {
        }

        public UIPriceLevel(IPriceLevel level) : base(level)
        {
        }

        public string Name
        {
            get { return BusinessObject.Name; }
            set { BusinessObject.Name = value; OnPropertyChanged(nameof(Name)); }
        }
    }
}

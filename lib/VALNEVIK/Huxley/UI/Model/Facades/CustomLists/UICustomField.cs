/*
 * Wraps a custom field entity so its name can be edited. Setting the name writes it to the entity
 * and reports the change under Name, which UICustomListAndFieldsFlat forwards.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.CustomLists
{
    public class UICustomField : UIEntity<ICustomField>
    {
        public UICustomField()
        {
        }

        public UICustomField(ICustomField field) : base(field)
        {
        }

        public string Name
        {
            get { return BusinessObject.Name; }
            set { BusinessObject.Name = value; OnPropertyChanged(nameof(Name)); }
        }
    }
}

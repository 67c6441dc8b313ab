/*
 * Read-only lookup entry for a tax table, showing only its description, which is read from the
 * wrapped lookup on each access.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    public class UITaxTableLookup : UIObject<ITaxTableLookup>
    {
        public UITaxTableLookup()
        {
        }

        public UITaxTableLookup(ITaxTableLookup lookup) : base(lookup)
        {
        }

        public string Description => BusinessObject.Description;
    }
}

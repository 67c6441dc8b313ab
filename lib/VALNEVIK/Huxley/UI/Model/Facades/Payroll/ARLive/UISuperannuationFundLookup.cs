/*
 * Wraps a superannuation fund lookup so a screen can show its description. The description is read
 * from the wrapped object on every access and raises no change notification.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive
{
    public class UISuperannuationFundLookup : UIObject<ISuperannuationFundLookup>
    {
        public UISuperannuationFundLookup()
        {
        }

        public UISuperannuationFundLookup(ISuperannuationFundLookup lookup) : base(lookup)
        {
        }

        public string Description => BusinessObject.Description;
    }
}

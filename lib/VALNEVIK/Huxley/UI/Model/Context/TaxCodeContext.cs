using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The tax code detail screen's context.</summary>
    public class TaxCodeContext : UIContext
    {
        public TaxCodeContext(IUIContext context) : base(context)
        {
        }

        /// <summary>The tax code of that id in a container, or null when it is not stored.</summary>
        public ITaxCodeContainer GetContainerObject(int taxCodeId)
        {
            var taxCode = CreateService<ITaxCodeService>(false).GetItemById(taxCodeId);
            return taxCode == null ? null : new TaxCodeContainer { TaxCode = taxCode };
        }
    }
}

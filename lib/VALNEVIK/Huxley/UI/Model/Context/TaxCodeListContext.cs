using System.Linq;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The tax code list screen's context: every tax code of the file as summaries.</summary>
    public class TaxCodeListContext : UIContext
    {
        public TaxCodeListContext(IUIContext context) : base(context)
        {
        }

        public ITaxCodeListContainer GetContainerObject()
        {
            return new TaxCodeListContainer { TaxCodeList = Database.Table<Data.TaxCode>().Select(Database.Copy).ToList() };
        }
    }
}

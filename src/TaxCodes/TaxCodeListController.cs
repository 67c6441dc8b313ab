/*
 * Supplies the tax code list screen with summaries read from the tax code list context, sorted by
 * code, and loads them on a background worker. Deletions go through the tax code service, which is
 * created from the context on each request.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;
using VALNEVIK.Huxley.UI.Model.Notifications;

namespace VALNEVIK.Huxley.UI.Controllers.TaxCodes
{
    public class TaxCodeListController : BaseControllerBusinessObject<IPresentationService, ITaxCodeSummary, UITaxCodeSummary>
    {
        public TaxCodeListController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        private TaxCodeListContext Context
        {
            get
            {
                // The as-cast yields null when the base context is of another type.
                var retVal = base.Context as TaxCodeListContext;
                return retVal;
            }
        }

        protected override IEnumerable<ITaxCodeSummary> GetDataObjectList()
        {
            var result = Context.GetContainerObject();
            if (result == null)
            {
                // No container means no list, passed on as null rather than an empty sequence.
                return null;
            }
            return result.TaxCodeList.OrderBy(a => a.Code);
        }

        protected override IDeletingService GetDeletingService()
        {
            return this.TaxCodeService;
        }

        private Huxley.API.Services.Entities.ITaxCodeService TaxCodeService
        {
            get
            {
                // A new service is requested from the context on every read of this property.
                return Context.CreateService<Huxley.API.Services.Entities.ITaxCodeService>();
            }
        }
    }
}

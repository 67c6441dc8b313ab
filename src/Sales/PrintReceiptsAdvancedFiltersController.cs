/*
 * Controller for an advanced receipt filter that is passed in as the first entity parameter and
 * validated before changes are saved.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Resources.Properties.WindowCaptions;
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.UI.Error;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    public class PrintReceiptsAdvancedFiltersController : BaseControllerBusinessObject<IReceiptSummaryFilter, UIPrintReceiptsFilter>
    {
        private UIPrintReceiptsFilter _receiptsFilter;

        /// <summary>
        /// Reads parameter 0 lazily and caches it. If that slot is not a UIPrintReceiptsFilter, the
        /// cast yields null and the next get tries again. A value set here replaces the parameter.
        /// </summary>
        public UIPrintReceiptsFilter ReceiptsFilter
        {
            get
            {
                if (_receiptsFilter == null && EntInfo.Parameters != null && EntInfo.Parameters.Count() > 0)
                {
                    _receiptsFilter = EntInfo.Parameters[0] as UIPrintReceiptsFilter;
                }
                return _receiptsFilter;
            }
            set { _receiptsFilter = value; }
        }

        /// <summary>
        /// The supplied objects are not inspected; only the filter is validated and its results
        /// returned.
        /// </summary>
        protected override IEnumerable<IUIValidationResult> SaveChangesPreValidateObjectsToSave(IEnumerable<IUIObject> uiObjects)
        {
            Validate(ReceiptsFilter);

            return ReceiptsFilter.ValidationResults();
        }
    }
}

/*
 * Supplies the payroll category lookup list for the easy-setup screens by returning every payroll
 * category lookup from the inherited lookup service, with the inherited LoadDataOnBackgroundWorker
 * flag turned on in the constructor before any load runs.
 */
namespace VALNEVIK.Huxley.UI.Controllers.EasySetupAssistants
{
    using System.Collections.Generic;

    using VALNEVIK.Huxley.Presentation.API;
    using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
    using VALNEVIK.Huxley.UI.Controllers.Base;
    using VALNEVIK.Huxley.UI.Model.Facades.Payroll;

    public class ESAPayrollsCategoryListController : BaseControllerBusinessObject<IPresentationLookupService, IPayrollCategoriesLookup, UIPayrollCategoriesLookup>
    {
        #region Constructors and Destructors

        public ESAPayrollsCategoryListController()
        {
            this.LoadDataOnBackgroundWorker = true;
        }

        #endregion

        #region Methods

        protected override IEnumerable<IPayrollCategoriesLookup> GetDataObjectList()
        {
            return this.ObjectService.GetAllPayrollCategoriesLookups();
        }

        #endregion
    }
}

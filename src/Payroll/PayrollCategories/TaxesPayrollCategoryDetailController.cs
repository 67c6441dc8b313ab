/*
 * Edits a single tax payroll category. It supplies the tax table choices and the STP categories
 * for the Taxes type, and exposes the lines of the tax table currently selected. The STP helper is
 * either built by the default constructor or passed in.
 */
using System.Collections.Generic;

using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
    public class TaxesPayrollCategoryDetailController : BaseControllerRootEntity<IIntTaxPayrollCategoryService, ITaxPayrollCategory, UITaxesPayrollCategory>
    {
        private readonly StpCategoryUiHelper _stpCategoryUiHelper;

        public TaxesPayrollCategoryDetailController()
        {
            _stpCategoryUiHelper = new StpCategoryUiHelper();
        }

        public TaxesPayrollCategoryDetailController(StpCategoryUiHelper stpCategoryUiHelper)
        {
            _stpCategoryUiHelper = stpCategoryUiHelper;
        }

        public UITaxTable CurrentTable { get; set; }
        /// <summary>
        /// The value is null whenever no table is selected, so callers must handle a missing line
        /// list.
        /// </summary>
        public UITaxTableLineList CurrentLineList
        {
            get
            {
                if (CurrentTable != null)
                    return CurrentTable.Lines;
                else
                    return null;
            }
        }

        public List<KeyValuePair<UITaxTable, string>> GetTaxTableList()
        {
            List<KeyValuePair<UITaxTable, string>> resultTables = new List<KeyValuePair<UITaxTable, string>>();
            // A new tax table service is created on each call, and the tables are fetched again
            // each time.
            var taxTableService = Context.CreateService<IIntTaxTableService>();
            List<ITaxTable> allTables = taxTableService.GetAllFilteredAndRemappedTaxTables();
            foreach (ITaxTable taxTable in allTables)
            {
                UITaxTable uiTable = new UITaxTable(taxTable);
                // Each wrapped table is set up as a UI model before it is paired with its
                // description. The list keeps the service's order.
                this.SetupUIModel(uiTable);
                resultTables.Add(new KeyValuePair<UITaxTable, string>(uiTable, taxTable.Description));
            }
            return resultTables;
        }

        public IEnumerable<KeyValuePair<STPCategory, string>> GetStpCategoryList()
        {
            // The STP categories are requested for the Taxes type and the current product profile.
            return
                _stpCategoryUiHelper.GetStpCategoryList(ProductProfile, PayrollCategoryType.Taxes);
        }
    }
}

/*
 * Six presentation controllers for the employee payroll details card, one per payroll category
 * group: wages, taxes, deductions, expenses, entitlements and superannuation. Each is built from a
 * parent EmployeePayrollDetailsController, passing the parent's context and a list of category
 * types to the SimplePresentationController base. Each DoWork override stores the matching summary
 * from the payroll presentation service in the event result. Only the entitlements controller
 * reads the parent's data record, so its result depends on which employee is shown.
 */
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.Controllers.Base;
using System.ComponentModel;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;

namespace VALNEVIK.Huxley.UI.Controllers.Cards.EmployeePayroll
{
    /// <summary>
    /// The type arguments pair the payroll presentation service with the UI and interface forms of
    /// the wages summary; the sibling classes below repeat this shape for their own category.
    /// </summary>
    public class EmployeePayrollDetailsWagesControllerView : SimplePresentationController<IPresentationPayrollService, UIWagesPayrollCategorySummary, IWagesPayrollCategorySummary>
    {
        EmployeePayrollDetailsController _parentController;

        /// <summary>
        /// Internal, so only code in this assembly creates it; the base receives the parent's
        /// context plus the wages category type, the general IPayrollCategory and the summary
        /// interface.
        /// </summary>
        internal EmployeePayrollDetailsWagesControllerView(EmployeePayrollDetailsController parent) : base(parent.Context, typeof(IWagesPayrollCategory), typeof(IPayrollCategory), typeof(IWagesPayrollCategorySummary)) 
        {
            _parentController = parent;
        }

        protected override void DoWork(DoWorkEventArgs e)
        {
            // The wages summary is fetched without reference to any particular employee.
            e.Result = ObjectService.GetWagesPayrollCategorySummary();
        }
    }
    
    public class EmployeePayrollDetailsTaxesControllerView : SimplePresentationController<IPresentationPayrollService, UITaxesPayrollCategorySummary, ITaxesPayrollCategorySummary>
    {
        EmployeePayrollDetailsController _parentController;

        internal EmployeePayrollDetailsTaxesControllerView(EmployeePayrollDetailsController parent) : base(parent.Context, typeof(ITaxPayrollCategory), typeof(IPayrollCategory), typeof(ITaxesPayrollCategorySummary)) 
        {
            _parentController = parent;
        }

        protected override void DoWork(DoWorkEventArgs e)
        {
            e.Result = ObjectService.GetTaxesPayrollCategorySummary();
        }
    }
    
    public class EmployeePayrollDetailsDeductionControllerView : SimplePresentationController<IPresentationPayrollService, UIDeductionPayrollCategorySummary, IDeductionPayrollCategorySummary> 
    {
        EmployeePayrollDetailsController _parentController;

        internal EmployeePayrollDetailsDeductionControllerView(EmployeePayrollDetailsController parent)
            : base(parent.Context, typeof(IDeductionPayrollCategory), typeof(IPayrollCategory), typeof(IDeductionPayrollCategorySummary)) 
        {
            _parentController = parent;
        }

        protected override void DoWork(DoWorkEventArgs e)
        {
            e.Result = ObjectService.GetDeductionPayrollCategorySummary();
        }
    }
    
    public class EmployeePayrollDetailsExpenseControllerView : SimplePresentationController<IPresentationPayrollService, UIExpensePayrollCategorySummary, IExpensePayrollCategorySummary>
    {
        EmployeePayrollDetailsController _parentController;

        internal EmployeePayrollDetailsExpenseControllerView(EmployeePayrollDetailsController parent)
            : base(parent.Context, typeof(IExpensePayrollCategory), typeof(IPayrollCategory), typeof(IExpensePayrollCategorySummary)) 
        {
            _parentController = parent;
        }

        protected override void DoWork(DoWorkEventArgs e)
        {
            e.Result = ObjectService.GetExpensePayrollCategorySummary();
        }
    }
    
    /// <summary>
    /// Readonly here because DoWork below depends on the parent's data record.
    /// </summary>
    public class EmployeePayrollDetailsEntitlementControllerView : SimplePresentationController<IPresentationPayrollService, UIEntitlementPayrollCategorySummary, IEntitlementsPayrollCategorySummary> 
    {
        readonly EmployeePayrollDetailsController _parentController;
        
        internal EmployeePayrollDetailsEntitlementControllerView(EmployeePayrollDetailsController parent)
            : base(parent.Context, typeof(IEntitlementPayrollCategory), typeof(IPayrollCategory), typeof(IEntitlementsPayrollCategorySummary)) 
        {
            _parentController = parent;
        }

        protected override void DoWork(DoWorkEventArgs e)
        {
            // A new, unsaved record gets the general entitlements summary; a saved one gets the
            // current payroll year's entitlements with accruals for its Id, so an employee with Id
            // 42 calls GetCurrentPayrollYearEntitlementsWithAccrualsSummary(42). DataRecord is
            // read each time DoWork runs, so it must be set by then.
            e.Result = _parentController.DataRecord.IsNew
                ? ObjectService.GetEntitlementsPayrollCategorySummary()
                : ObjectService.GetCurrentPayrollYearEntitlementsWithAccrualsSummary(_parentController.DataRecord.Id);
        }
    }

    public class EmployeePayrollDetailsSuperannuationControllerView : SimplePresentationController<IPresentationPayrollService, UISuperannuationPayrollCategorySummary, ISuperannuationPayrollCategorySummary>
    {
        EmployeePayrollDetailsController _parentController;

        /// <summary>
        /// Uses the base overload taking a type array: three superannuation category kinds, the
        /// superannuation category and the summary interface, five types, without the general
        /// IPayrollCategory.
        /// </summary>
        internal EmployeePayrollDetailsSuperannuationControllerView(EmployeePayrollDetailsController parent)
            : base(parent.Context, new[]
            {
                typeof (ISuperannuationExpensePayrollCategory)
                , typeof (ISuperannuationDeductionBeforeTaxPayrollCategory)
                , typeof (ISuperannuationDeductionAfterTaxPayrollCategory)
                , typeof (ISuperannuationPayrollCategory)
                , typeof (ISuperannuationPayrollCategorySummary)
            })
        {
            _parentController = parent;
        }

        protected override void DoWork(DoWorkEventArgs e)
        {
            // The summary is fetched without reference to the parent's employee record.
            e.Result = ObjectService.GetSuperannuationPayrollCategorySummary();
        }
    }
}

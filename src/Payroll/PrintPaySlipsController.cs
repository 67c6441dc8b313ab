/*
 * Lists the employee payment events whose pay slips are to be printed. The list comes from the
 * presentation payroll service, filtered by a filter restored from the session store and ordered
 * by payee. Changing the filter reloads the list, except when only the copy count changes. The ids
 * of checked rows are marked as Printed. The pay-slip form template is kept in step with the
 * last-used pay-cheque form held by the company default form service.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.NotificationService;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll
{
    public class PrintPaySlipsController : BaseControllerBusinessObject<IPresentationPayrollService, IEmployeePaymentEventSummary, UIEmployeePaymentEventSummary>,
        ICheckedItemController, ICompanyDefaultFormController
    {
        public PrintPaySlipsController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        protected override IEnumerable<IEmployeePaymentEventSummary> GetDataObjectList()
        {
            // Each selected custom-list value is sent as its Id, and null is sent when no value is
            // chosen.
            int? customListAValueId = null;
            int? customListBValueId = null;
            int? customListCValueId = null;

            if (PrintEmailPaySlipsFilter.CustomList1Value != null)
            {
                customListAValueId = PrintEmailPaySlipsFilter.CustomList1Value.Id;
            }
            if (PrintEmailPaySlipsFilter.CustomList2Value != null)
            {
                customListBValueId = PrintEmailPaySlipsFilter.CustomList2Value.Id;
            }
            if (PrintEmailPaySlipsFilter.CustomList3Value != null)
            {
                customListCValueId = PrintEmailPaySlipsFilter.CustomList3Value.Id;
            }

            // Sorting by Payee here gives the rows their display order.
            return ObjectService.GetEmployeePaySlipsToBePrinted(PrintEmailPaySlipsFilter.CardId, PrintEmailPaySlipsFilter.ChequeFromId, PrintEmailPaySlipsFilter.ChequeToId, customListAValueId, customListBValueId, customListCValueId, PrintEmailPaySlipsFilter.FromDate, PrintEmailPaySlipsFilter.ToDate, PrintEmailPaySlipsFilter.Identifiers, PrintEmailPaySlipsFilter.SelectUnprintedOnly)
                               .OrderBy(ps => ps.Payee);
        }
        
        public IList<int> GetListOfSelectedEmployeePaymentEventIds()
        {
            // Only checked rows are included, and the result is built into a list at the moment of
            // the call.
            return DataList.Where(e => e.Checked)
                           .Select(e => e.Id)
                           .ToList();
        }

        public void SaveSelectedDocumentActions()
        {
            // The selection is read when this is called, so rows checked afterwards are not
            // marked.
            EmployeePaymentEventService.UpdateDocumentActionPerformed(GetListOfSelectedEmployeePaymentEventIds(), DocumentAction.Printed);
        }

        private IEmployeePaymentEventService EmployeePaymentEventService
        {
            get
            {
                // The service is created on first use and cached in the field below.
                return _employeePaymentEventService ??
                    (_employeePaymentEventService = Context.CreateService<IEmployeePaymentEventService>(false));
            }
        }
        private IEmployeePaymentEventService _employeePaymentEventService;

        private UIPrintEmailPaySlipsFilter _printEmailPaySlipsFilter;
        public UIPrintEmailPaySlipsFilter PrintEmailPaySlipsFilter
        {
            get
            {
                if (_printEmailPaySlipsFilter == null)
                {
                    // A fresh filter is passed to the session store as the default. The store
                    // returns the instance actually used, and the handler is attached to that
                    // returned object.
                    _printEmailPaySlipsFilter = new UIPrintEmailPaySlipsFilter();
                    _printEmailPaySlipsFilter = Context.SessionStore.GetUpdatedIUIObject(StoreKeys.PrintPaySlipsFilter, _printEmailPaySlipsFilter);
                    _printEmailPaySlipsFilter.UIPropertyChanged += FilterPropertyChanged;
                }
                return _printEmailPaySlipsFilter;
            }
            set { _printEmailPaySlipsFilter = value; }
        }

        private void FilterPropertyChanged(object sender, UIPropertyChangedEventArgs e)
        {
            // The copy count is not part of the query in GetDataObjectList, so changing it needs
            // no reload.
            if (e.PropertyName == "PrintNCopiesOfEach")
            {
                return;
            }
            
            ResetData(true);
        }

        public void UpdateFilter(UIPrintEmailPaySlipsFilter filter)
        {
            // Copies the incoming values into the held filter, then records its template name as
            // the last-used form.
            PrintEmailPaySlipsFilter.UpdateFilter(filter);
            LastUsedForm = PrintEmailPaySlipsFilter.FormTemplateDefinition.FormTemplateName;
            // This comparison runs after the copy. SetFilterParameter is therefore called only
            // when the held filter's template definition still differs from the incoming one.
            if (_printEmailPaySlipsFilter.FormTemplateDefinition != filter.FormTemplateDefinition)
            {
                SetFilterParameter();
            }
        }

        #region ICheckedItemController Methods

        public IEnumerable<IUICheckable> CheckedItems
        {
            // Each data row is cast to IUICheckable, and only the checked ones are returned.
            get { return DataList.Cast<IUICheckable>().Where(s => s.Checked); }
        }
        #endregion

        public void SetFilterParameter()
        {
            try
            {
                // Change notifications are suppressed so that assigning the template does not
                // raise FilterPropertyChanged and reload the list. The finally block turns them
                // back on even if the template lookup throws.
                _printEmailPaySlipsFilter.SuppressUIPropertyChanged = true;
                var formName = LastUsedForm;
                // The template is replaced only when none is set or its name differs from the
                // last-used form.
                if (_printEmailPaySlipsFilter.FormTemplateDefinition == null || _printEmailPaySlipsFilter.FormTemplateDefinition.FormTemplateName != formName)
                {
                    var templates = RF.Framework.RFFactory.GetFormsFactory().GetFormTemplateDefinitions(RF.API.FormTemplates.FormCategories.PaySlip).ToList();
                    // If no pay-slip template matches the stored name, the first one is used. If
                    // there are no templates at all, null is passed on.
                    var template = templates.FirstOrDefault(t => t.FormTemplateName == formName) ??
                                   templates.FirstOrDefault();
                    _printEmailPaySlipsFilter.FormTemplateDefinition = this.ConstructUIModel<RF.API.FormTemplates.FormTemplateDefinition, UIFormTemplateDefinition>(template);
                }
            }
            finally
            {
                _printEmailPaySlipsFilter.SuppressUIPropertyChanged = false;
            }
        }

        #region Properties
        private string LastUsedForm
        {
            // The last-used form is stored under the PayCheque default-form type.
            get { return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.PayCheque, null); }
            set { CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.PayCheque,value); }
        }


        private ICompanyDefaultFormClientService _companyDefaultFormClientService;

        public ICompanyDefaultFormClientService CompanyDefaultFormClientService
        {
            get
            {
                // Created lazily from the context. The setter lets another implementation be put
                // in its place.
                return _companyDefaultFormClientService ?? (_companyDefaultFormClientService = new CompanyDefaultFormClientService(this.Context));
            }
            set
            {
                _companyDefaultFormClientService = value;
            }
        }
        #endregion
    }
}

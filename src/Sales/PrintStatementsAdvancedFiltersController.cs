/*
 * Drives the advanced filter form for printing statements. The filter object is taken from the
 * first entry parameter and is revalidated whenever one of its UI properties changes. When
 * statements are processed, the chosen form template is handed to the print container under the
 * user property name for the current statement type. After a save, that template name is also
 * recorded as the form default. ResetFormTemplateType maps the statement type to a form
 * subcategory and picks a template when needed. It prefers the last used form stored per statement
 * type through a company default form service, which is created on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
using VALNEVIK.Huxley.UI.Controllers.Utils.UserProperties;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Model.Facades.Setup.Preferences.CompanyPreferences;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    public class PrintStatementsAdvancedFiltersController : BaseControllerBusinessObject<IStatementSummaryFilter, UIPrintStatementsFilter>, ICompanyDefaultFormController
    {
        /// <summary>
        /// Cached filter, filled lazily by the StatementsFilter getter, which also hooks its change
        /// event.
        /// </summary>
        private UIPrintStatementsFilter _statementsFilter;
        /// <summary>
        /// Backing field for CompanyDefaultFormClientService; null until first use or until a
        /// caller assigns a service.
        /// </summary>
        private ICompanyDefaultFormClientService _companyDefaultFormClientService;
        

        public PrintStatementContext Context {
            get { return (PrintStatementContext)base.Context; }        
        }

        public UIPrintStatementsFilter StatementsFilter
        {
            get
            {
                // Loads the filter once. While the field is null and there is at least one
                // parameter, the first parameter is taken as the filter and its UIPropertyChanged
                // event is subscribed, so the handler is attached once per loaded filter. A filter
                // assigned through the setter gets no subscription.
                if (_statementsFilter == null)
                {
                    if (EntInfo.Parameters != null)
                    {
                        if (EntInfo.Parameters.Count() > 0)
                        {
                            _statementsFilter = EntInfo.Parameters[0] as UIPrintStatementsFilter;
                            _statementsFilter.UIPropertyChanged += StatementsFilterUiPropertyChanged;
                        }
                    }
                }
                return _statementsFilter;
            }
            set
            {
                _statementsFilter = value;
            }

        }
        
        private void StatementsFilterUiPropertyChanged(object sender, UIPropertyChangedEventArgs e)
        {
            // Every UI property change revalidates the whole filter, so validation results stay
            // current while the user edits.
            Validate(_statementsFilter);
        }


        /// <summary>
        /// Returns the label for a custom list from a 1-based index: index 1 looks up ListIndex 0,
        /// and a list named Region gives "Region:". Returns an empty string when there is no
        /// container or no matching list.
        /// </summary>
        public string GetCustomText(int index)
        {
            IPrintStatementContainer container = Context.GetContainerObject();

            if (container == null)
                return string.Empty;

            index -= 1;
            // SingleOrDefault throws if two lists share the same ListIndex.
            var customList = container.CustomList.SingleOrDefault(customList => customList.ListIndex == index);

            if (customList == null)
                return string.Empty;

            return customList.Name + ":";

        }

        /// <summary>
        /// Runs after the base save and records the chosen template name as the user property for
        /// the subcategory that matches the statement type. Nothing is recorded when no form is
        /// selected or for any other statement type.
        /// </summary>
        protected override void SaveChangesPostPerformSave(IUIObject uiObjectToSave, object savedObject)
        {
            base.SaveChangesPostPerformSave(uiObjectToSave, savedObject);

            // Save the chosen form into the form defaults.
            if (StatementsFilter.SelectedFormforCheque != null)
            {
                switch (StatementsFilter.StatementType)
                {
                    case StatementTypeFilter.None:
                        this.SetSubcatFormNameUserProperty(FormSubCategories.StatementReportLayout,
                            StatementsFilter.SelectedFormforCheque.FormTemplateName);
                        break;
                    case StatementTypeFilter.CusomerStatement:
                        this.SetSubcatFormNameUserProperty(FormSubCategories.CustomerStatementReportLayout,
                            StatementsFilter.SelectedFormforCheque.FormTemplateName);
                        break;
                }
            }
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            // Only print-statement containers receive the form choice and validation; other
            // containers get just the base handling.
            IPrintStatementContainer printStatementContainer = (container as IPrintStatementContainer);
            if (printStatementContainer == null)
                return;

            //set the selected form template name to the container
            if (StatementsFilter.SelectedFormforCheque != null) {
                switch(StatementsFilter.StatementType){
                    case StatementTypeFilter.None:
                        printStatementContainer.CurrentUserPropertyName =
                            FormSubCategories.StatementReportLayout.ToString();
                        printStatementContainer.CurrentUserPropertyValue =
                            StatementsFilter.SelectedFormforCheque.FormTemplateName;
                        break;
                    case StatementTypeFilter.CusomerStatement:
                        printStatementContainer.CurrentUserPropertyName = 
                             FormSubCategories.CustomerStatementReportLayout.ToString();
                        printStatementContainer.CurrentUserPropertyValue = 
                             StatementsFilter.SelectedFormforCheque.FormTemplateName;
                        break;
                }

            }

            // Validation runs last, so the caller's results list holds the filter's current errors
            // alongside those from the base class.
            Validate(_statementsFilter);
            results.AddRange(_statementsFilter.ValidationResults());
        }

        /// <summary>
        /// Maps the statement type to its form subcategory and returns it, throwing for any other
        /// type. A new template is picked when none is selected, or when the subcategory differs
        /// from oldSubcat and oldSubcat is not the enum's default value. A null oldSubcat also
        /// counts as a change.
        /// </summary>
        public FormSubCategories ResetFormTemplateType(FormSubCategories? oldSubcat)
        {
            
            var newSubcat = StatementsFilter.StatementType switch
            {
                StatementTypeFilter.None => FormSubCategories.StatementReportLayout,
                StatementTypeFilter.CusomerStatement => FormSubCategories.CustomerStatementReportLayout,
                _ => throw new Exception("NotAvailable")
            };

            if (StatementsFilter.SelectedFormforCheque == null
                || (newSubcat != oldSubcat && oldSubcat != default(FormSubCategories)))
            {

                var forms = RFFactory.GetFormsFactory().GetFormTemplateDefinitions(FormCategories.Activity, newSubcat);
                var formname = LastUsedForm;
                
                // Prefers the template matching the last used form for this statement type, else
                // the first definition; form stays null when there are no definitions.
                var form = forms.FirstOrDefault(t => t.FormTemplateName == formname) ?? forms.FirstOrDefault();
                StatementsFilter.SelectedFormforCheque = this.ConstructUIModel<FormTemplateDefinition, UIFormTemplateDefinition>(form);
            }

            return newSubcat;
        }

        /// <summary>
        /// Looks up a string user property by name on the container's current list and returns null
        /// when there is no container, no list or no match. The entry is cast to
        /// IUserPropertyString, so an entry of another type throws.
        /// </summary>
        private string GetStringUserPropertyName(string name)
        {
            IPrintStatementContainer printStatementContainer = Context.GetContainerObject();
            if (printStatementContainer == null)
                return null;
            if (printStatementContainer.CurrentUserPropertyList == null)
                return null;

            IUserPropertyString formDefaultUserProperty = (IUserPropertyString)printStatementContainer.CurrentUserPropertyList.Where(up => up.Name.CompareTo(name) == 0).FirstOrDefault();
            if (formDefaultUserProperty != null)
                return formDefaultUserProperty.Value;
            return null;
        }

        /// <summary>
        /// Reads and writes the stored last used form for whichever statement type the filter
        /// currently has.
        /// </summary>
        private string LastUsedForm
        {
            get
            {
                return GetStoredLastUsedFormByStatementType(StatementsFilter.StatementType);
            }
            set
            {
                SetStoredLastUsedFormByStatementType(StatementsFilter.StatementType, value);
            }
        }


        public ICompanyDefaultFormClientService CompanyDefaultFormClientService
        {
            // Created on first get from the current context and reused afterwards; the setter lets
            // another service be supplied.
            get { return _companyDefaultFormClientService ?? (_companyDefaultFormClientService = new CompanyDefaultFormClientService(Context)); }
            set { _companyDefaultFormClientService = value; }
        }

        public string GetStoredLastUsedForm(CompanyDefaultFormType CompanyDefaultFormType)
        {
            return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType);
        }

        public void SetStoredLastUsedForm(CompanyDefaultFormType CompanyDefaultFormType, string value)
        {
            CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType, value);
        }

        public string GetStoredLastUsedFormByStatementType(StatementTypeFilter statementTypeFilter)
        {
            // CusomerStatement uses the customer statement layout; None and any other value fall
            // back to the statement layout.
            switch (statementTypeFilter)
            {
                case StatementTypeFilter.None:
                    return GetStoredLastUsedForm(CompanyDefaultFormType.Sales_StatementLayout);

                case StatementTypeFilter.CusomerStatement:
                    return GetStoredLastUsedForm(CompanyDefaultFormType.Sales_CustomerStatementLayout);
            }
            return GetStoredLastUsedForm(CompanyDefaultFormType.Sales_StatementLayout);
        }

        public void SetStoredLastUsedFormByStatementType(StatementTypeFilter statementTypeFilter, string testString)
        {
            // Uses the same mapping as the getter, so a value written for a type is read back for
            // that type.
            switch (statementTypeFilter)
            {
                case StatementTypeFilter.None:
                    SetStoredLastUsedForm(CompanyDefaultFormType.Sales_StatementLayout, testString);
                    break;
                case StatementTypeFilter.CusomerStatement:
                    SetStoredLastUsedForm(CompanyDefaultFormType.Sales_CustomerStatementLayout, testString);
                    break;
                default:
                    SetStoredLastUsedForm(CompanyDefaultFormType.Sales_StatementLayout, testString);
                    break;
            }
        }
    }
}

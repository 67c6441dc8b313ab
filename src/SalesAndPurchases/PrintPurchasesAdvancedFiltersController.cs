/*
 * Controller for the purchase-printing filter screen. It takes the filter lazily from the first
 * entity-info parameter and revalidates it whenever one of its properties changes. When the
 * container is processed, it flags a user-property update, records the chosen form template under
 * its form subcategory name, and adds the filter's validation results. ResetFormTemplateType maps
 * the purchase type to a subcategory and picks a template. It prefers the last-used form, which it
 * reads through the company default form service, and otherwise takes the first definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.ApplicationServices.CompanySettings;
using VALNEVIK.Huxley.API.ApplicationServices.Infrastructure.Refreshers;
using VALNEVIK.Huxley.API.ApplicationServices.Media;
using VALNEVIK.Huxley.API.ApplicationServices.SimpleSetup;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.DataModel.CompanyFile.Purchases;
using VALNEVIK.Huxley.API.DataModel.Framework;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.CompanyFile.Purchases;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.Infrastructure.Refreshers;
using VALNEVIK.Huxley.ApplicationServices.Media;
using VALNEVIK.Huxley.ApplicationServices.SimpleSetup;
using VALNEVIK.Huxley.Common.Utility.Diagnostics;
using VALNEVIK.Huxley.Framework;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;

namespace VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases
{
    public class PrintPurchasesAdvancedFiltersController : BaseControllerBusinessObject<IPurchaseSummaryFilter, UIPrintPurchasesFilter>, ICompanyDefaultFormController
    {
        /// <summary>
        /// Cached filter; the PurchasesFilter getter fills it on the first read that finds a
        /// filter.
        /// </summary>
        UIPrintPurchasesFilter _purchasesFilter;

        public new PrintPurchasesContext Context => (PrintPurchasesContext)base.Context;

        public UIPrintPurchasesFilter PurchasesFilter
        {
            get
            {
                // If Parameters is empty or its first item is not a UIPrintPurchasesFilter, the
                // field stays null and the lookup runs again on the next read. The handler is
                // attached only when the lookup succeeds.
                if (_purchasesFilter == null)
                {
                    if (EntInfo.Parameters != null && EntInfo.Parameters.Count() > 0)
                    {
                        _purchasesFilter = EntInfo.Parameters[0] as UIPrintPurchasesFilter;

                        if (_purchasesFilter != null)
                        {
                            _purchasesFilter.UIPropertyChanged += _purchasesFilter_UIPropertyChanged;
                        }
                    }
                }
                return _purchasesFilter;
            }
            // Assigning here does not attach the UIPropertyChanged handler, so a filter set this
            // way is not revalidated on property changes.
            set { _purchasesFilter = value; }
        }

        /// <summary>
        /// Revalidates the whole filter after any UI property change so its validation results stay
        /// current.
        /// </summary>
        private void _purchasesFilter_UIPropertyChanged(object sender, VALNEVIK.Huxley.UI.API.Base.UIPropertyChangedEventArgs e)
        {
            Validate(_purchasesFilter);
        }

        public PrintPurchasesAdvancedFiltersController()
        {
        }


        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            // The base work runs first; containers that are not print-purchases containers get
            // nothing further.
            base.SetContainerWithObjectsToProcess(container, results);
            var printPurchaseContainer = container as IPrintPurchasesContainer;

            if (printPurchaseContainer == null)
            {
                return;
            }

            // The update flag is set even when no form is selected, in which case no update list
            // is assigned.
            printPurchaseContainer.IsUpdateUserProperty = true;
            // Reading PurchasesFilter here also fills _purchasesFilter, which the validation below
            // uses directly.
            if (PurchasesFilter.SelectedFormforCheque != null)
            {
                // One entry keyed by the subcategory name, for example Bill mapped to the selected
                // template name.
                var userPropertyChange = new Dictionary<string, string>()
                {
                    {GetFormSubcat().ToString(), PurchasesFilter.SelectedFormforCheque.FormTemplateName}
                };

                printPurchaseContainer.UserPropertyUpdateList = userPropertyChange;
            }

            Validate(_purchasesFilter);
            results.AddRange(_purchasesFilter.ValidationResults());
        }

        /// <summary>
        /// Bill, Order and Item each map to a subcategory. Any other purchase type throws, and so
        /// do the methods that call this one.
        /// </summary>
        private FormSubCategories GetFormSubcat()
        {
            FormSubCategories result;
            switch (PurchasesFilter.PurchaseType)
            {
                case PurchaseType.Bill:
                    result = FormSubCategories.Bill;
                    break;
                case PurchaseType.Order:
                    result = FormSubCategories.PurchaseOrder;
                    break;
                case PurchaseType.Item:
                    result = FormSubCategories.DefaultPurchaseQO;
                    break;
                default:
                    throw new Exception("NotAvailable");
            }
            return result;
        }


        /// <summary>
        /// A new template is chosen when none is selected, when the subcategory is unchanged, or
        /// when oldSubcat is 0. For example, if a form is selected, oldSubcat is Bill and the type
        /// is now Order, PurchaseOrder differs from Bill and is not 0, so the current selection
        /// stays. The returned subcategory can be passed back as the next oldSubcat.
        /// </summary>
        public FormSubCategories ResetFormTemplateType(FormSubCategories? oldSubcat)
        {
            FormSubCategories formSubCategory = GetFormSubcat();
            if (PurchasesFilter.SelectedFormforCheque == null || formSubCategory == oldSubcat || oldSubcat == 0)
            {
                var formTemplateDefinition = RFFactory.GetFormsFactory().GetFormTemplateDefinitions(FormCategories.Purchase, formSubCategory);
                // If there are no definitions, result is null and that null is passed to
                // ConstructUIModel.
                var result = (formTemplateDefinition.FirstOrDefault(t => t.FormTemplateName == LastUsedForm) ??
                            formTemplateDefinition.FirstOrDefault());
                PurchasesFilter.SelectedFormforCheque = ConstructUIModel<FormTemplateDefinition, UIFormTemplateDefinition>(result);
            }

            return formSubCategory;
        }

        /// <summary>
        /// Returns the value of the first user property whose name compares equal to name. It
        /// returns null if the container, the list or a match is missing, or if the match is not a
        /// string property.
        /// </summary>
        private string GetStringUserPropertyName(string name)
        {
            IPrintPurchasesContainer container =
                               this.Context.GetContainerObject();
            if (container == null)
            {
                return null;
            }

            if (container.CurrentUserPropertyList == null)
            {
                return null;
            }

            var preferenceValue = container.CurrentUserPropertyList.Where(up => up.Name.CompareTo(name) == 0).FirstOrDefault() as IUserPropertyString;
            if (preferenceValue != null)
            {
                return preferenceValue.Value;
            }

            return null;
        }

        /// <summary>
        /// Read fresh on each access, following the current purchase type.
        /// </summary>
        private string LastUsedForm => GetStoredLastUsedFormByStatementType(PurchasesFilter.PurchaseType);

        private ICompanyDefaultFormClientService _companyDefaultFormClientService;

        public ICompanyDefaultFormClientService CompanyDefaultFormClientService
        {
            // Created on first use from the current Context; the setter can supply a different
            // service instead.
            get => _companyDefaultFormClientService ?? (_companyDefaultFormClientService = new CompanyDefaultFormClientService(Context));
            set => _companyDefaultFormClientService = value;
        }

        public string GetStoredLastUsedForm(CompanyDefaultFormType CompanyDefaultFormType)
        {
            return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType);
        }

        public void SetStoredLastUsedForm(CompanyDefaultFormType CompanyDefaultFormType, string value)
        {
            CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType, value);
        }

        public string GetStoredLastUsedFormByStatementType(PurchaseType purchaseType)
        {
            // Unlike GetFormSubcat this never throws: Bill and any other type fall back to the
            // bill form.
            switch (purchaseType)
            {
                case PurchaseType.Order:
                    return GetStoredLastUsedForm(CompanyDefaultFormType.DefaultPurchaseOrderForm);
                case PurchaseType.Item:
                    return GetStoredLastUsedForm(CompanyDefaultFormType.DefaultPurchaseQuoteOutForm);
                default:
                    return GetStoredLastUsedForm(CompanyDefaultFormType.DefaultBillForm);
            }
        }

        public void SetStoredLastUsedFormByStatementType(PurchaseType purchaseType, string value)
        {
            // Uses the same mapping as the getter, so a value stored for a purchase type is read
            // back for that type.
            switch (purchaseType)
            {
                case PurchaseType.Order:
                    SetStoredLastUsedForm(CompanyDefaultFormType.DefaultPurchaseOrderForm, value);
                    break;
                case PurchaseType.Item:
                    SetStoredLastUsedForm(CompanyDefaultFormType.DefaultPurchaseQuoteOutForm, value);
                    break;
                default:
                    SetStoredLastUsedForm(CompanyDefaultFormType.DefaultBillForm, value);
                    break;
            }
        }
    }
}

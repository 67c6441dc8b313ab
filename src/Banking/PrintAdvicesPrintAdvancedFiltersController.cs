/*
 * Controller behind the advanced filter for printing payment advices. Its filter object comes from
 * the first entity parameter on first access and is revalidated whenever one of its UI properties
 * changes; the whole filter is validated again before saving. After a save with a template chosen,
 * the template name is stored as the user's form for the payment type's subcategory.
 * ResetFormTemplateType chooses the template for the current payment type. It prefers the
 * last-used form name, kept per payment type by the company default form service, and otherwise
 * takes the first template listed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Utils;
using VALNEVIK.Huxley.UI.Controllers.Utils.UserProperties;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Reports;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Utilities;
using Huxley.UI.Resources;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;


namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public class PrintAdvicesPrintAdvancedFiltersController : BaseControllerBusinessObject<IUIPrintAdvicesFilter, UIPrintAdvicesFilter>
    {
        #region "Private Fields"
        /// <summary>
        /// Filled lazily from EntInfo.Parameters by the AdvicesFilter getter, or directly by its
        /// setter.
        /// </summary>
        private UIPrintAdvicesFilter _advicesFilter;
        private ICustomListService _customLServ;
        /// <summary>
        /// Backing field for CompanyDefaultFormClientService; it stays null until first use or
        /// assignment.
        /// </summary>
        public ICompanyDefaultFormClientService _companyDefaultFormClientService;
        #endregion

        public UIPrintAdvicesFilter AdvicesFilter
        {
            get
            {
                // Parameters are read only while the field is null. The change handler is attached
                // only on this path, so a filter assigned through the setter gets no handler from
                // here.
                if (_advicesFilter == null)
                {
                    if (EntInfo.Parameters != null)
                    {
                        if (EntInfo.Parameters.Count() > 0)
                        {
                            _advicesFilter = EntInfo.Parameters[0] as UIPrintAdvicesFilter;
                            _advicesFilter.UIPropertyChanged += _advicesFilter_UIPropertyChanged;
                        }
                    }
                }
                return _advicesFilter;
            }
            set
            {
                _advicesFilter = value;
            }
        }

        private void _advicesFilter_UIPropertyChanged(object sender, UIPropertyChangedEventArgs e)
        {
            // Revalidates only the property that changed.
            Validate(_advicesFilter, e.PropertyName);
        }

        protected override IEnumerable<IUIValidationResult> SaveChangesPreValidateObjectsToSave(IEnumerable<IUIObject> uiObjects)
        {
            // The whole filter is validated whatever objects are passed in, and its validation
            // results are what this pre-save step returns.
            Validate(_advicesFilter);
            return _advicesFilter.ValidationResults();
        }

        protected override void SaveChangesPostPerformSave(IUIObject uiObjectToSave, object savedObject)
        {
            base.SaveChangesPostPerformSave(uiObjectToSave, savedObject);
            // The name is recorded only when a template is chosen; GetSubcat throws for any
            // payment type other than the three advice types.
            if (AdvicesFilter.FormTemplateDefinition != null)
            {
                this.SetSubcatFormNameUserProperty(GetSubcat(AdvicesFilter.PaymentType), AdvicesFilter.FormTemplateDefinition.FormTemplateName);
            }
        }

        /// <summary>
        /// Builds a label from a custom list name: ESA lists for superannuation, TFN lists for tax
        /// agencies. index is 1-based, so index 1 reads list 0. Other payment types give just ":".
        /// </summary>
        public string GetCustomText(int index)
        {
            string customListText;
            switch (AdvicesFilter.PaymentType)
            {
                case PaymentTypeFilter.SuperFundAccount:
                    customListText = CustomLServ.GetCustomListByTypeIndex(CustomListType.ESA, index - 1).Name;
                    break;
                case PaymentTypeFilter.TaxAgency:
                    customListText = CustomLServ.GetCustomListByTypeIndex(CustomListType.TFN, index - 1).Name;
                    break;
                default:
                    customListText = String.Empty;
                    break;
            }

            return customListText + ":";
        }

        /// <summary>
        /// Created from the context on first access, then reused.
        /// </summary>
        public ICustomListService CustomLServ
        {
            get
            {
                if (_customLServ == null)
                {
                    _customLServ = Context.CreateService<ICustomListService>();
                }
                return _customLServ;
            }
        }

        /// <summary>
        /// Unlike the default-template lookup in PrintAdvicesController, any other payment type
        /// throws instead of falling back to NoSubCategory.
        /// </summary>
        private FormSubCategories GetSubcat(PaymentTypeFilter paymentType)
        {
            FormSubCategories subcat;
            switch (paymentType)
            {
                case PaymentTypeFilter.SuperFundAccount:
                    subcat = FormSubCategories.PaymentAdviceSuperannuation;
                    break;
                case PaymentTypeFilter.TaxAgency:
                    subcat = FormSubCategories.PaymentAdviceTax;
                    break;
                case PaymentTypeFilter.Supplier:
                    subcat = FormSubCategories.PaymentAdviceSupplier;
                    break;
                default:
                    throw new Exception("NotAvailable");
            }
            return subcat;
        }

        public FormSubCategories ResetFormTemplateType()
        {
            // Reading AdvicesFilter here also fills the field when it was still null, which the
            // direct field write below relies on.
            var subcat = GetSubcat(AdvicesFilter.PaymentType);
            var formTemplateDefinitions = RFFactory.GetFormsFactory().GetFormTemplateDefinitions(FormCategories.Forms, subcat);
            var formName = LastUsedForm;
            // The stored last-used name is matched first; if it is absent, or nothing is stored,
            // the first template is taken, and an empty list gives null.
            var formTemplateDefinition = formTemplateDefinitions.FirstOrDefault(t => t.FormTemplateName == formName) ?? formTemplateDefinitions.FirstOrDefault();
            var formTemplateDefinitionUI = (UIFormTemplateDefinition)ConstructUIModel<FormTemplateDefinition, UIFormTemplateDefinition>(formTemplateDefinition);
            _advicesFilter.FormTemplateDefinition = formTemplateDefinitionUI;
            return subcat;
        }

        public IList GetPaymentTypeFilterEnumList()
        {
            // One entry per enum value in declaration order, pairing the value with its text
            // localised for the product profile.
            var paymentTypeFilter = Enum.GetValues(typeof(PaymentTypeFilter));
            var enumList = new List<KeyValuePair<PaymentTypeFilter, string>>();
            foreach (var item in paymentTypeFilter)
            {
                enumList.Add(new KeyValuePair<PaymentTypeFilter, string>((PaymentTypeFilter)item, ((Enum)item).GetLocalisedText(ProductProfile)));
            }

            return enumList;
        }


        public string GetStoredLastUsedFormsValueByFilter(PaymentTypeFilter paymentTypeFilter)
        {
            // Each advice type reads its own company default form slot; any other value falls back
            // to the supplier slot.
            switch (paymentTypeFilter)
            {
                case PaymentTypeFilter.Supplier:
                    return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.PaymentAdviceSuppliers);
                case PaymentTypeFilter.TaxAgency:
                    return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.PaymentAdviceTaxAgencies);
                case PaymentTypeFilter.SuperFundAccount:
                    return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.PaymentAdviceSuperannuation);
                default:
                    return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.PaymentAdviceSuppliers);
            }
        }

        public void SetStoredLastUsedFormsValueByFilter(PaymentTypeFilter paymentTypeFilter, string value)
        {
            // Supplier has no case of its own and goes through the default branch to the supplier
            // slot, which is the slot the getter reads for it.
            switch (paymentTypeFilter)
            {
                case PaymentTypeFilter.TaxAgency:
                    CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(
                        CompanyDefaultFormType.PaymentAdviceTaxAgencies, value);
                    return;
                case PaymentTypeFilter.SuperFundAccount:
                    CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(
                        CompanyDefaultFormType.PaymentAdviceSuperannuation, value);
                    return;
                default:
                    CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(
                        CompanyDefaultFormType.PaymentAdviceSuppliers, value);
                    return;
            }
        }

        /// <summary>
        /// Uses the filter's current payment type on each access, so changing PaymentType switches
        /// which stored slot is read or written.
        /// </summary>
        private string LastUsedForm
        {
            get { return GetStoredLastUsedFormsValueByFilter(AdvicesFilter.PaymentType); }
            set
            {
                SetStoredLastUsedFormsValueByFilter(AdvicesFilter.PaymentType, value);
            }
        }

        public ICompanyDefaultFormClientService CompanyDefaultFormClientService
        {
            // Created with the context on first read, unless one was assigned through the setter
            // first.
            get { return _companyDefaultFormClientService ?? (_companyDefaultFormClientService = new CompanyDefaultFormClientService(Context)); }
            set { _companyDefaultFormClientService = value; }
        }
    }
}

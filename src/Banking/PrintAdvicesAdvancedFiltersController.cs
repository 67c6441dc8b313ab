/*
 * Backs an advanced-filters form whose model is a print-advices email filter taken from the first
 * entry of EntInfo.Parameters. Each property change on that filter validates the changed property.
 * A save validates the whole filter, and after the save it stores the chosen form template name as
 * a user property keyed by the payment type's form subcategory. ResetFormTemplateType uses that
 * stored name to pick the template again when the payment type changes, falling back to the first
 * template found. GetCustomText builds field labels from custom lists of the current payment type.
 */
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Utils.UserProperties;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public class PrintAdvicesAdvancedFiltersController : BaseControllerBusinessObject<IUIPrintAdvicesFilter, UIPrintAdvicesFilter>
    {
        /// <summary>
        /// Cached on first read of AdvicesFilter; later reads reuse it without looking at EntInfo
        /// again.
        /// </summary>
        private UIPrintAdvicesEmailFilter _advicesFilter;
        private ICustomListService _customLServ;

        public UIPrintAdvicesEmailFilter AdvicesFilter
        {
            get
            {
                // Stays null, and is retried on the next read, while EntInfo has no parameters.
                if (_advicesFilter == null)
                {
                    if (EntInfo.Parameters != null)
                    {
                        if (EntInfo.Parameters.Count() > 0)
                        {
                            _advicesFilter = EntInfo.Parameters[0] as UIPrintAdvicesEmailFilter;
                            // The getter attaches the handler once, when it loads the filter. A
                            // filter assigned through the setter gets no handler, so its property
                            // changes are not validated.
                            _advicesFilter.UIPropertyChanged += _advicesFilter_UIPropertyChanged;
                        }
                    }
                }

                return _advicesFilter;
            }
            set { _advicesFilter = value; }
        }

        void _advicesFilter_UIPropertyChanged(object sender, UIPropertyChangedEventArgs e)
        {
            // Validates only the property named in the event, not the whole filter.
            this.Validate(_advicesFilter, e.PropertyName);
        }


        protected override IEnumerable<IUIValidationResult> SaveChangesPreValidateObjectsToSave(IEnumerable<IUIObject> uiObjects)
        {
            // Reads the field, not the property, so AdvicesFilter must already have been read. The
            // returned results decide whether the save goes ahead.
            this.Validate(_advicesFilter);
            return _advicesFilter.ValidationResults();
        }


        protected override void SaveChangesPostPerformSave(IUIObject uiObjectToSave, object savedObject)
        {
            base.SaveChangesPostPerformSave(uiObjectToSave, savedObject);

            // save the selected form template 
            if (AdvicesFilter.FormTemplateDefinition != null)
            {
                // The key comes from the payment type, so EFT stores the name under
                // PrintEFTRemittanceAdvice and Cheque stores it under PrintChequeRemittanceAdvice.
                this.SetSubcatFormNameUserProperty(this.GetSubcat(AdvicesFilter.PaymentType), AdvicesFilter.FormTemplateDefinition.FormTemplateName);
            }
        }


        /// <summary>
        /// The index is one-based: index 1 reads the custom list at type index 0. For any payment
        /// type other than Cheque or EFT, such as All, the result is just ":".
        /// </summary>
        public string GetCustomText(int index)
        {
            string customListName;
            switch (AdvicesFilter.PaymentType)
            {
                case PaymentTypeFilter.Cheque:
                    customListName = CustomLServ.GetCustomListByTypeIndex(CustomListType.ChequeTX, index - 1).Name;
                    break;
                case PaymentTypeFilter.EFT:
                    customListName = CustomLServ.GetCustomListByTypeIndex(CustomListType.EFTCrossEntry, index - 1).Name;
                    break;
                default:
                    customListName = string.Empty;
                    break;
            }
            return customListName + ":";
        }

        public ICustomListService CustomLServ
        {
            get
            {
                if (_customLServ == null)
                {
                    // Created on first use and reused afterwards.
                    _customLServ = Context.CreateService<ICustomListService>(false);
                }
                return _customLServ;
            }
        }

        /// <summary>
        /// Maps All, EFT and Cheque to their remittance-advice subcategories; any other value
        /// throws.
        /// </summary>
        private FormSubCategories GetSubcat(PaymentTypeFilter paymentType)
        {
            switch (paymentType)
            {
                case PaymentTypeFilter.EFT:
                    return FormSubCategories.PrintEFTRemittanceAdvice;
                case PaymentTypeFilter.Cheque:
                    return FormSubCategories.PrintChequeRemittanceAdvice;
                case PaymentTypeFilter.All:
                    return FormSubCategories.PrintRemittanceAdvice;
                default:
                    throw new Exception("NotAvailable");
            }
        }

        /// <summary>
        /// Used to reset the Form templates drop down after the Payment Type changes.  
        /// </summary>
        public FormSubCategories ResetFormTemplateType()
        {
            var subcat = GetSubcat(AdvicesFilter.PaymentType);
            var templates = RFFactory.GetFormsFactory().GetFormTemplateDefinitions(FormCategories.Banking, subcat);

            var templateName = this.GetSubcatFormNameUserProperty(subcat);
            // The remembered name wins if it is still among the templates; otherwise the first
            // template is used.
            var defaultTemplate = templates.FirstOrDefault(t => t.FormTemplateName == templateName)
                                  ?? templates.FirstOrDefault();


            var uiTemplate = this.ConstructUIModel<FormTemplateDefinition, UIFormTemplateDefinition>(defaultTemplate);
            // Writes the backing field directly, so AdvicesFilter must have been read before this
            // call.
            _advicesFilter.FormTemplateDefinition = uiTemplate;
            return subcat;
        }

        /// <summary>
        /// Returns one pair of value and localised text for each PaymentTypeFilter value, in the
        /// order Enum.GetValues gives them (by underlying value).
        /// </summary>
        public IList GetPaymentTypeFilterEnumList()
        {
            var me = Enum.GetValues(typeof(PaymentTypeFilter));
            var retVal = new List<KeyValuePair<PaymentTypeFilter, string>>();
            foreach (PaymentTypeFilter elementType in me)
            {
                retVal.Add(new KeyValuePair<PaymentTypeFilter, string>(elementType, elementType.GetLocalisedText(ProductProfile)));
            }

            return retVal;
        }
    }
}

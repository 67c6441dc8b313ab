/*
 * Holds the remittance advice filter for binding. The payment type lives on a new
 * PrintAdvicesFilter business object, while the chosen form template lives only on this object.
 * UpdateFilter copies another filter's values in through the notifying setters, and ConvertToDTO
 * packs the values into a PrintAdvicesFilterDTO.
 */
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>The remittance advices asked for: the kind of payment and the form they print on.</summary>
    public class UIPrintAdvicesFilter : UIObject<IUIPrintAdvicesFilter>
    {
        /// <summary>
        /// Not stored on the business object; only its template name ever reaches the DTO.
        /// </summary>
        private UIFormTemplateDefinition _formTemplateDefinition;

        public UIPrintAdvicesFilter() : base(new PrintAdvicesFilter())
        {
        }

        public PaymentTypeFilter PaymentType
        {
            get { return BusinessObject.PaymentType; }
            set { BusinessObject.PaymentType = value; OnPropertyChanged(nameof(PaymentType)); }
        }

        public UIFormTemplateDefinition FormTemplateDefinition
        {
            get { return _formTemplateDefinition; }
            set { _formTemplateDefinition = value; OnPropertyChanged(nameof(FormTemplateDefinition)); }
        }

        public void UpdateFilter(UIPrintAdvicesFilter filter)
        {
            PaymentType = filter.PaymentType;
            FormTemplateDefinition = filter.FormTemplateDefinition;
        }

        public VALNEVIK.Huxley.DTO.PrintAdvicesFilterDTO ConvertToDTO()
        {
            // With no form chosen, the DTO's FormTemplateName is null.
            return new VALNEVIK.Huxley.DTO.PrintAdvicesFilterDTO { PaymentType = PaymentType, FormTemplateName = FormTemplateDefinition?.FormTemplateName };
        }
    }
}

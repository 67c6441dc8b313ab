/*
 * Holds the payment details being edited and derives display flags from company preferences. After
 * base initialization, edit-template mode is switched on when any parameter is EditTemplate. The
 * preference flags read false when CompanyPreferences is null.
 */
using System.Linq;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public class PaymentDetailsController : BaseController
    {
        public bool IsInEditTemplateMode { get; private set; }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            // Parameters must be non-null at this point, because OfType would throw on null.
            IsInEditTemplateMode = EntInfo.Parameters.OfType<PaymentDetailsActionParameter>().Any(t => t == PaymentDetailsActionParameter.EditTemplate);
        }


        public UIPaymentDetails DataRecord { get; set; }

        public bool TransactionsCantBeChanged
        {
            // True only when preferences exist and disallow changes to transactions.
            get { return CompanyPreferences != null && !CompanyPreferences.ChangeableTransactions; }
        }

        public bool ShowCurrency
        {
            get { return CompanyPreferences != null && CompanyPreferences.UseMultiCurrency; }
        }
    }
}

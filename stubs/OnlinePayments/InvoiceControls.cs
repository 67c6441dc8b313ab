// Stand-in for the merchant configuration of the online payments service, which can't be reached
// here. As a billing service with no paid plan on record, it lets no invoice be shared by e-mail
// or link, gives no grace period and leaves invoicing to the company's service preference.
using System;
using VALNEVIK.Huxley.API.Entities.MerchantConfig;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class InvoiceControls : IInvoiceControls
    {
        public bool ShareEmail => false;

        public bool ShareLink => false;

        public DateTime? GracePeriodEndDate => null;

        public ControlFlow ControlFlow => ControlFlow.ServicePreference;
    }
}

// Stands in for the online invoicing service's merchant settings of the company file. With no
// service, invoices are neither shared online nor in a grace period.
using System;
using VALNEVIK.Huxley.API.Entities.MerchantConfig;

namespace VALNEVIK.Huxley.Stubs
{
    public class InvoiceControls : IInvoiceControls
    {
        public DateTime? GracePeriodEndDate => null;

        public bool ShareEmail => false;

        public bool ShareLink => false;

        public ControlFlow ControlFlow => ControlFlow.ServicePreference;
    }
}

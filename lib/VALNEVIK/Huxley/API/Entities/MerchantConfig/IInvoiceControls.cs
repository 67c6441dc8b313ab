using System;

namespace VALNEVIK.Huxley.API.Entities.MerchantConfig
{
    /// <summary>How invoices of the company file may be shared and paid online.</summary>
    public interface IInvoiceControls
    {
        DateTime? GracePeriodEndDate { get; }
        bool ShareEmail { get; }
        bool ShareLink { get; }
        ControlFlow ControlFlow { get; }
    }
}

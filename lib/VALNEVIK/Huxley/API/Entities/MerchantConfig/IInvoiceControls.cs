using System;

namespace VALNEVIK.Huxley.API.Entities.MerchantConfig
{
    /// <summary>What the online payments service allows for sharing invoices, and until when.</summary>
    public interface IInvoiceControls
    {
        DateTime? GracePeriodEndDate { get; }
        bool? ShareEmail { get; }
        bool? ShareLink { get; }
        ControlFlow ControlFlow { get; }
    }
}

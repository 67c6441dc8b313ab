using System;

namespace VALNEVIK.Huxley.API.Entities.MerchantConfig
{
    /// <summary>What the company's online invoicing plan lets it do with invoices, and until when.</summary>
    public interface IInvoiceControls
    {
        bool ShareEmail { get; }
        bool ShareLink { get; }
        DateTime? GracePeriodEndDate { get; }
        ControlFlow ControlFlow { get; }
    }
}

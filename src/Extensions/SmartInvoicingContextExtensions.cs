using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Extensions
{
    public static class SmartInvoicingContextExtensions
    {
        /// <summary>Documents are sent through the online notification service only from online company files.</summary>
        public static bool CanUseSmartInvoicing(this IUIContext context)
        {
            return context.IsOnlineFile;
        }
    }
}

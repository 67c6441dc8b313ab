/*
 * Supplies surcharge awareness text and a help link, and puts the link onto a WinForms LinkLabel
 * with optional message text. It applies surcharge removal to a sale event when required. Two bool
 * queries cover showing the message and enabling the feature.
 */
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public interface IRbaSurchargeRemovalHelper
    {
        string AwarenessLinkText { get; }
        string AwarenessMessageContent { get; }
        string PaymentOptionsMessageContent { get; }
        void ApplyAwarenessLink(LinkLabel linkLabel, string messageContent = null);
        void ApplySurchargeRemovalIfRequired(ISaleEvent saleEvent);
        string GetRbaSurchargeHelpLink();
        bool ShouldShowRbaAwarenessMessage();
        bool IsSurchargeRemovalEnabled();
    }
}

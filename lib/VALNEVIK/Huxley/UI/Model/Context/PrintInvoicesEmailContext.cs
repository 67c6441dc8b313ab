using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the sales e-mailing screen: saving it marks the sales sent.</summary>
    public class PrintInvoicesEmailContext : PrintInvoicesContext
    {
        public PrintInvoicesEmailContext(IUIContext session) : base(session)
        {
        }

        public override bool IsPrintInvoiceEmailContext => true;
    }
}

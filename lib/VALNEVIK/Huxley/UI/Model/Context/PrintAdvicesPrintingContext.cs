using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The printing tab's session of the remittance advice screens.</summary>
    public class PrintAdvicesPrintingContext : PrintAdvicesEmailContext
    {
        public PrintAdvicesPrintingContext(IUIContext session) : base(session)
        {
        }

        public override bool IsPrintAdvicesEmailContext => false;
    }
}

using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The purchases page of the setup assistant: the same container as the sales page, read for its suppliers and historical purchases.</summary>
    public class ESAPurchaseContext : ESASalesContext
    {
        public ESAPurchaseContext(IUIContext session) : base(session)
        {
        }
    }
}

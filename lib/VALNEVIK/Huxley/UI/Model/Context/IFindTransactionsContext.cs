using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of a find-transactions screen.</summary>
    public interface IFindTransactionsContext : IUIContext
    {
    }
}

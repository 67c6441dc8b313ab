using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The kind of record the export of account budgets writes; no export of it is stored here.</summary>
    public interface IAccountBudgetDetails : IBusinessObject
    {
    }
}

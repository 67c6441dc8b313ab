using System;

namespace VALNEVIK.Huxley.API.PresentationEntities
{
    /// <summary>The account and statement date whose unreconciled lines are wanted.</summary>
    public interface IReconcileAccountsFilter
    {
        int AccountId { get; }
        DateTime? StatementDate { get; }
        DeltaRefreshVersion DeltaRefreshVersion { get; }
    }
}

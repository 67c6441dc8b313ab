/*
 * An immutable filter for account reconciliation: all three values are set once in the constructor
 * and only read afterwards. A null statement date is kept as null.
 */
using System;

namespace VALNEVIK.Huxley.API.PresentationEntities
{
    public class ReconcileAccountsFilterDTO : IReconcileAccountsFilter
    {
        public ReconcileAccountsFilterDTO(int accountId, DateTime? statementDate, DeltaRefreshVersion deltaRefreshVersion)
        {
            AccountId = accountId;
            StatementDate = statementDate;
            DeltaRefreshVersion = deltaRefreshVersion;
        }

        public int AccountId { get; }
        public DateTime? StatementDate { get; }
        public DeltaRefreshVersion DeltaRefreshVersion { get; }
    }
}

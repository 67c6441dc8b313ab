/*
 * Imports a bank statement from raw file bytes into one final result. A second call clears given
 * journal lines and statement lines together for reconciliation.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Banking
{
    public interface IStatementImportService : IServiceBase
    {
        IStatementImportFinalResult ImportStatement(byte[] file);
        void ClearForReconciliation(List<IJournalTransactionLine> journalTransactionLines, List<IBankStatementLine> statementLines);
    }
}

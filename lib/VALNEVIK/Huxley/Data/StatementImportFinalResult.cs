/*
 * The result of a statement import: the bank statement lines and the import results, both null
 * until set.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Banking;

namespace VALNEVIK.Huxley.Data
{
    public class StatementImportFinalResult : IStatementImportFinalResult
    {
        public IEnumerable<IBankStatementLine> BankStatementLines { get; set; }
        public IEnumerable<IStatementImportResult> StatementImportResults { get; set; }
    }
}

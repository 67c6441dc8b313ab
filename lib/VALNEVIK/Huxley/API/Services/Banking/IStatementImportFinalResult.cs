using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Services.Banking
{
    /// <summary>The lines read from a statement file and what became of each line of the file.</summary>
    public interface IStatementImportFinalResult
    {
        IEnumerable<IBankStatementLine> BankStatementLines { get; }
        IEnumerable<IStatementImportResult> StatementImportResults { get; }
    }
}

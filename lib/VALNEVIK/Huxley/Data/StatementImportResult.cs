/*
 * One statement import result: its type, plus the date, cheque, payee and amount kept as the
 * original text.
 */
using VALNEVIK.Huxley.API.Services.Banking;

namespace VALNEVIK.Huxley.Data
{
    public class StatementImportResult : IStatementImportResult
    {
        public ImportResultType Type { get; set; }
        public string OriginalDate { get; set; }
        public string OriginalCheque { get; set; }
        public string OriginalPayee { get; set; }
        public string OriginalAmount { get; set; }
    }
}

using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A payment whose remittance advice is to be printed.</summary>
    public interface IPrintAdvicesSummary
    {
        int Id { get; }
        string ChequeNumber { get; }
        DateTime Date { get; }
        string Payee { get; }
        decimal Amount { get; }
    }
}

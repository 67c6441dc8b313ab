/*
 * Exposes two read-only sequences of purchase register summaries, one for registers and one for
 * returns.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface IPurchaseRegisterContainer
    {
        IEnumerable<IPurchaseRegisterSummary> PurchaseRegisters { get; }
        IEnumerable<IPurchaseRegisterSummary> PurchaseReturnsSummary { get; }
    }
}

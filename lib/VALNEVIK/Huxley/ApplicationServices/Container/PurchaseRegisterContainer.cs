/*
 * Holds two sequences of purchase register summaries, one for registers and one for returns; both
 * start null.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class PurchaseRegisterContainer : IPurchaseRegisterContainer
    {
        public IEnumerable<IPurchaseRegisterSummary> PurchaseRegisters { get; set; }
        public IEnumerable<IPurchaseRegisterSummary> PurchaseReturnsSummary { get; set; }
    }
}

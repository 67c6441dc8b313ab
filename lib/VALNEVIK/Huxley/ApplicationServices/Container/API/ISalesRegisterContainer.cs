/*
 * Exposes one read-only sequence of sale register summaries to callers.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface ISalesRegisterContainer
    {
        IEnumerable<ISaleRegisterSummary> SaleRegisters { get; }
    }
}

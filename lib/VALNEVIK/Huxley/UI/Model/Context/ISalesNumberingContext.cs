/*
 * Gives the sales numbering screen the product code and a fresh container, adding nothing else to
 * IUIContext.
 */
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The sales numbering screen's context.</summary>
    public interface ISalesNumberingContext : IUIContext
    {
        ProductCode ProductCode { get; }
        ISalesNumberingContainer GetNewContainerObject();
    }
}

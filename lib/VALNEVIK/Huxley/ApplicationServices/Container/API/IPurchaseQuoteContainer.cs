/*
 * Extends the purchase container with the quote, the template it may come from, reset parameters,
 * an edit-template flag and an action id, all settable.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A purchase quote being entered or changed.</summary>
    public interface IPurchaseQuoteContainer : IPurchaseContainer
    {
        IPurchaseQuote PurchaseQuote { get; set; }
        IPurchaseQuoteTemplate TemplateSource { get; set; }
        IPurchaseQuoteResetParameters ResetParameters { get; set; }
        bool IsInEditTemplateMode { get; set; }
        int ActionId { get; set; }
    }
}

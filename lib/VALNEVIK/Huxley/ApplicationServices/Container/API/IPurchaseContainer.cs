using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A quote, order or bill being entered, with what its screen needs to know about the supplier and numbering.</summary>
    public interface IPurchaseContainer : IObjectContainer
    {
        ISupplier SelectedSupplier { get; set; }
        ICurrency SupplierAssingedCurrency { get; set; }
        /// <summary>Whether the file stocks items in more than one location; null when not yet known.</summary>
        bool? IsMultiLocationExists { get; set; }
        string NextEventId { get; set; }
        /// <summary>The next number of a miscellaneous purchase, numbered apart.</summary>
        string NextMiscEventId { get; set; }
    }
}

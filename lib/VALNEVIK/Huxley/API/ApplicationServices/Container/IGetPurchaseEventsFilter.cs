using System;

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    /// <summary>Which purchases a search for bills returns: of a supplier, dated in a range, open or all, with or without documents attached.</summary>
    public interface IGetPurchaseEventsFilter
    {
        int? SupplierId { get; set; }
        DateTime? FromDate { get; set; }
        DateTime? ToDate { get; set; }
        bool IsStatusAll { get; set; }
        bool ShowAttached { get; set; }
    }
}

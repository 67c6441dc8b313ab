using System;

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    /// <summary>Which payments to list: of a payee (all when none) and paid between the dates.</summary>
    public interface IGetPaymentEventsFilter
    {
        int? SupplierId { get; set; }
        DateTime? FromDate { get; set; }
        DateTime? ToDate { get; set; }
    }
}

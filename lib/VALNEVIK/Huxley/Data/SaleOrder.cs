using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>An order: a sale promised to the customer, posted only when made an invoice.</summary>
    public class SaleOrder : Sale, ISaleOrder
    {
    }
}

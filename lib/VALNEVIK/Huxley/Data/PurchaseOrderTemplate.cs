using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class PurchaseOrderTemplate : EventTemplate, IPurchaseOrderTemplate
    {
    }
}

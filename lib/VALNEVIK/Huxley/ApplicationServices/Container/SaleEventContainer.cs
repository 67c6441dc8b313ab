using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class SaleEventContainer : ISaleEventContainer
    {
        public bool IsSaleEventReconciled { get; set; }
    }
}

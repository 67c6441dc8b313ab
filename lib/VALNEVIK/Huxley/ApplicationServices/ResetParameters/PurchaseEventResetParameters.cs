/*
 * Parameters for resetting a purchase event: an optional card id, the load action, a reference id
 * and an untyped reference object, and the session layout.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;

namespace VALNEVIK.Huxley.ApplicationServices.ResetParameters
{
    public class PurchaseEventResetParameters : IPurchaseEventResetParameters
    {
        public int? CardId { get; set; }
        public PurchaseBillLoadAction PurchaseBillLoadAction { get; set; }
        public int ReferenceId { get; set; }
        public object ReferenceObject { get; set; }
        public LayoutType SessionLayout { get; set; }
    }
}

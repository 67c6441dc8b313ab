/*
 * A UIEntityList of UIPurchaseOrderReceiveItemEvent wrappers over IPurchaseOrder entities, with no
 * behaviour of its own.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UIPurchaseOrderReceiveItemEventList : UIEntityList<UIPurchaseOrderReceiveItemEvent, IPurchaseOrder>
    {
    }
}

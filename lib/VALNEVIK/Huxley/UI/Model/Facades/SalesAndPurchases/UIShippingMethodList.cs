/*
 * A list of shipping method wrappers over the entity type; the item constructor hands the entities
 * to the base list unchanged.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    public class UIShippingMethodList : UIEntityList<UIShippingMethod, IShippingMethod>
    {
        public UIShippingMethodList()
        {
        }

        public UIShippingMethodList(IEnumerable<IShippingMethod> items) : base(items)
        {
        }
    }
}

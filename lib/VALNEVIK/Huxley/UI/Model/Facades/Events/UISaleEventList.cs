/*
 * Holds invoices as UI entities. The second constructor fills the list from the given invoices
 * through its base.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UISaleEventList : UIEntityList<UISaleEvent, ISaleEvent>
    {
        public UISaleEventList()
        {
        }

        public UISaleEventList(IEnumerable<ISaleEvent> sales) : base(sales)
        {
        }
    }
}

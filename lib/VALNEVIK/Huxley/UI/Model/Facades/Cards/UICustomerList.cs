/*
 * Typed list of customer facades over customer business objects; all behaviour comes from the base
 * list.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UICustomerList : UIObjectList<UICustomer, ICustomer>
    {
        public UICustomerList()
        {
        }

        public UICustomerList(IEnumerable<ICustomer> customers) : base(customers)
        {
        }
    }
}

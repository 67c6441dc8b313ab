/*
 * Typed list of supplier facades over supplier business objects; all behaviour comes from the base
 * list.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UISupplierList : UIObjectList<UISupplier, ISupplier>
    {
        public UISupplierList()
        {
        }

        public UISupplierList(IEnumerable<ISupplier> suppliers) : base(suppliers)
        {
        }
    }
}

/*
 * Typed list of price matrix line wrappers. UISoldItem builds one from its wrapped lines and
 * updates it whenever lines are added or deleted.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    public class UISoldItemPriceMatrixLineList : UIObjectList<UISoldItemPriceMatrixLine, IPriceMatrixLine>
    {
        public UISoldItemPriceMatrixLineList()
        {
        }

        public UISoldItemPriceMatrixLineList(IEnumerable<IPriceMatrixLine> lines) : base(lines)
        {
        }
    }
}

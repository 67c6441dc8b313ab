using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Controllers.ToDoList
{
    /// <summary>
    /// Lists supplier purchases whose early-payment discount is expiring, reusing the open-purchase
    /// list behaviour.
    /// </summary>
    public class ExpiringDiscountsListController : OpenPurchasesListControllerBase<IPresentationService, IOpenPurchaseList, UIOpenPurchaseItem>
    {
        public ExpiringDiscountsListController()
                : base()
        {
        }

        protected override IEnumerable<IOpenPurchaseList> GetDataObjectList()
        {
            return (Context as ToDoListContext).GetContainerObject().ExpiringDiscounts;
        }
    }
}

/*
 * Supplies the accounts payable to-do list with its rows and checks whether a business event
 * exists. Rows come from the open purchases held by the to-do list context's container object, and
 * the lookup goes through the base class's object service.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Security;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.ToDoList.Interface;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Context.Base;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;
using System.Windows.Forms;
using AccountRight.Common;
using VALNEVIK.Huxley.ApplicationServices.Model.Entities;
using VALNEVIK.Huxley.UI.Framework;
using VALNEVIK.Huxley.UI.Controllers.ToDo_List;

namespace VALNEVIK.Huxley.UI.Controllers.ToDoList
{
	/// <summary>
	/// Controller for the accounts payable screen.
	/// </summary>
	public class AccountsPayableListController : OpenPurchasesListControllerBase<IPresentationService, IOpenPurchaseList, UIOpenPurchaseItem>
	{
		public AccountsPayableListController()
		{
			
		}

		public AccountsPayableListController(IPayBillController payBillController) : base(payBillController)
		{

		}

		protected override IEnumerable<IOpenPurchaseList> GetDataObjectList()
		{
			return ((ToDoListContext)Context).GetContainerObject().OpenPurchases;
		}

	    /// <summary>
	    /// Returns true only when the event summary lookup for the id finds something, so any id
	    /// without a summary gives false.
	    /// </summary>
	    public bool EventExists(int eventId)
	    {
            return ObjectService.GetBaseBusinessEventSummaryById(eventId) != null;
        }
	}
}

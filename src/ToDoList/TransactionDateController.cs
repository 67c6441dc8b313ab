/*
 * Returns the validation results of the controller's transaction-date record, which it reads from
 * the DataRecord held by the base business-object controller.
 */
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Sales;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.ToDoList
{
	public class TransactionDateController : BaseControllerBusinessObject<IUITransactionDate, UITransactionDate>
	{
		public IEnumerable<IUIValidationResult> GetValidationResults()
		{
			// The explicit cast throws InvalidCastException if DataRecord holds any type other
			// than UIObject<IUITransactionDate>.
			return ((UIObject<IUITransactionDate>)DataRecord).FirstValidationResults();
		}
	}
}

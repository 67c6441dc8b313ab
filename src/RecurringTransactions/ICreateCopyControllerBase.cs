/*
 * Declares a create-copy controller that keeps the last saved schedule id and builds default
 * names.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
	public interface ICreateCopyControllerBase : IControllerBusinessObject
	{
		/// <summary>
		/// Nullable, so it can be empty before any save.
		/// </summary>
		int? LastSavedScheduleId { get; }
		void SetDefaultName(bool multi);
		/// <summary>
		/// Takes the same multi flag as SetDefaultName.
		/// </summary>
		int GetDefaultNameLength(bool multi);
		IEnumerable<IUIObject> SelectedCards { get; set; }
	}
}

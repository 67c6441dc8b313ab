/*
 * Declares the prompt shown when a multiple-slip list has unsaved changes.
 */
using System;

namespace VALNEVIK.Huxley.UI.Controllers.TimeBilling
{
	public interface IMultipleActivitySlipDirtySaveChangesAlert
	{
		/// <summary>
		/// The save is passed in as a Func&lt;bool&gt;, so the alert runs it only if needed.
		/// </summary>
		bool Handled(IMulitpleActivitySlipListController controller, Func<bool> performSave); 
	}
}

/*
 * Declares the alert for activity slips that have no job assigned.
 */
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using System;

namespace VALNEVIK.Huxley.UI.Controllers.TimeBilling
{
	public interface IMultipleActivitySlipNoJobAssignedAlert
	{
		/// <summary>
		/// setFocusedGridCell lets the alert move grid focus. It takes a string and an int.
		/// </summary>
		bool Handled(IUICompanyPreferences preferences, UIActivitySlipList dataList, Action<string, int> setFocusedGridCell);
	}
}

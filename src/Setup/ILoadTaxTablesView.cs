/*
 * Declares the view prompts used when a tax table file is loaded.
 */
using System;

namespace VALNEVIK.Huxley.UI.Controllers.Setup
{
	public interface ILoadTaxTablesView
	{
		/// <summary>
		/// Receives both revision dates, so the view can show them when asking.
		/// </summary>
		bool ShouldOverWriteExistingTaxTable (DateTime existingRevisiondate, DateTime newReivsiondate);
		void DisplayVersionRequirementNotMetMessage();
		/// <summary>
		/// The date is nullable, so success can be reported without one.
		/// </summary>
		void DisplayTaxTableFileLoadedSuccessfullyMessage(DateTime? newRevisionDate);
	}
}

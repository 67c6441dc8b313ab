/*
 * Declares a client-side store for the last-used form per form type. It keeps a settable
 * implementation with matching get and set methods.
 */
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.Setup.Preferences
{
	public interface ICompanyDefaultFormClientService
	{
		ICompanyDefaultFormImplementation CompanyDefaultFormImplementation { get; set; }

		string GetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName = null);
		/// <summary>
		/// Here formName defaults to null. The implementation interface requires it.
		/// </summary>
		void SetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName = null);
	}
}

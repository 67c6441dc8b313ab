/*
 * Declares the back end behind the default-form client service.
 */
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.Setup.Preferences
{
	public interface ICompanyDefaultFormImplementation
	{
		string GetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName = null);
		/// <summary>
		/// formName has no default here, unlike in ICompanyDefaultFormClientService.
		/// </summary>
		void SetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName);
	}
}

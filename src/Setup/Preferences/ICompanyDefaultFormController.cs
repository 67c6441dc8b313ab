/*
 * Declares a controller that exposes a settable default-form client service.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Setup.Preferences
{
	public interface ICompanyDefaultFormController
	{
		ICompanyDefaultFormClientService CompanyDefaultFormClientService { get; set; }
	}
}

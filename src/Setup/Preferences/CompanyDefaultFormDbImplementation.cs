/*
 * Reads and writes the last used form name for each form type through a container service created
 * from the UI context. A read that finds nothing falls back to the session store, then to the
 * built-in default name for that form type. The result is then written back, so later reads are
 * answered by the service.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ImportExport;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.RF.Framework.Forms;
using UIExceptionCode = VALNEVIK.Huxley.UI.API.Enums.UIExceptionCode;

namespace VALNEVIK.Huxley.UI.Controllers.Setup.Preferences
{
  /// <summary>
  /// CompanyDefaultFormDbImplementation hits the backend to get multi-user LastUsedFormValue
  /// </summary>
  public class CompanyDefaultFormDbImplementation : BaseController, ICompanyDefaultFormImplementation
  {
    public CompanyDefaultFormDbImplementation(IUIContext context)
    {
      InitializeController(context);
      // The service is created once here; a null result stops construction with FailCreateService,
      // so the methods below use it without checking.
      CompanyDefaultFormContainerService = Context.CreateService<ICompanyDefaultFormContainerService>();

      if (CompanyDefaultFormContainerService == null)
      {
        throw new HuxleyUIException(UIExceptionCode.FailCreateService);
      }
    }

    private ICompanyDefaultFormContainerService CompanyDefaultFormContainerService { get; }

    public string GetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName)
    {
      var lastUsedFormValue = CompanyDefaultFormContainerService.GetStoredLastUsedFormsValue(formType);
      if (lastUsedFormValue.IsNullOrEmpty())
      {
        // Fallback chain, with the local storage asked using an empty default value. Example: if
        // the service and the session both return empty, the company default name for the type is
        // used and saved.
        var localStorageImplementation = new CompanyDefaultFormLocalStorageImplementation(Context);
        lastUsedFormValue = localStorageImplementation.GetStoredLastUsedFormsValue(formType, string.Empty);

        if (lastUsedFormValue.IsNullOrEmpty())
        {
          // if the value is empty, set it to the default.
          lastUsedFormValue = CompanyDefaultForms.GetCompanyDefaultFormNameByType(formType);
        }

        // Save default form to DB.
        SetStoredLastUsedFormsValue(formType, lastUsedFormValue);
      }

      return lastUsedFormValue;
    }

    public void SetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName)
    {
      // store the form name to database
      CompanyDefaultFormContainerService.SetStoredLastUsedFormsValue(formType, formName);
    }
  }
}

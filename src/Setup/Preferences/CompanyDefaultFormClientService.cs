/*
 * Entry point for reading and writing the last used form name for each form type. Every call is
 * handed to CompanyDefaultFormImplementation, which starts as the database-backed implementation
 * and can be replaced through its setter.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Setup.Preferences
{
  public class CompanyDefaultFormClientService : ICompanyDefaultFormClientService
  {
    public CompanyDefaultFormClientService(IUIContext context)
    {
      CompanyDefaultFormImplementation = new CompanyDefaultFormDbImplementation(context);
    }

    public ICompanyDefaultFormImplementation CompanyDefaultFormImplementation { get; set; }

    public string GetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName = null)
    {
      return CompanyDefaultFormImplementation.GetStoredLastUsedFormsValue(formType, formName);
    }

    public void SetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName = null)
    {
      CompanyDefaultFormImplementation.SetStoredLastUsedFormsValue(formType, formName);
    }
  }
}

using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The form last used for each kind of form, kept in the company file for all its users.</summary>
    public interface ICompanyDefaultFormContainerService : IServiceBase
    {
        string GetStoredLastUsedFormsValue(CompanyDefaultFormType formType);
        void SetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName);
    }
}

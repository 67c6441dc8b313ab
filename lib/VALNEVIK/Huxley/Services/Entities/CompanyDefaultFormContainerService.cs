using System.Linq;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The form last used for each kind of form, one row per kind in the company file.</summary>
    public class CompanyDefaultFormContainerService : ICompanyDefaultFormContainerService
    {
        private readonly CompanyFileDatabase _database;

        public CompanyDefaultFormContainerService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public string GetStoredLastUsedFormsValue(CompanyDefaultFormType formType)
        {
            return _database.Table<CompanyDefaultForm>().FirstOrDefault(f => f.FormType == formType)?.FormName;
        }

        public void SetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName)
        {
            var forms = _database.Table<CompanyDefaultForm>();
            var form = forms.FirstOrDefault(f => f.FormType == formType);
            if (form == null)
            {
                forms.Add(form = new CompanyDefaultForm { FormType = formType });
            }
            form.FormName = formName;
            _database.Save();
        }
    }
}

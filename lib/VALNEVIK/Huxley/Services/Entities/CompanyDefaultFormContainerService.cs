using System.Linq;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class CompanyDefaultFormContainerService : ICompanyDefaultFormContainerService
    {
        private readonly CompanyFileDatabase _database;

        public CompanyDefaultFormContainerService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public string GetStoredLastUsedFormsValue(CompanyDefaultFormType formType)
        {
            return _database.Table<LastUsedForm>().FirstOrDefault(f => f.FormType == formType)?.FormName;
        }

        public void SetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName)
        {
            var table = _database.Table<LastUsedForm>();
            var stored = table.FirstOrDefault(f => f.FormType == formType);
            if (stored == null)
            {
                table.Add(new LastUsedForm { FormType = formType, FormName = formName });
            }
            else
            {
                stored.FormName = formName;
            }
            _database.Save();
        }
    }
}

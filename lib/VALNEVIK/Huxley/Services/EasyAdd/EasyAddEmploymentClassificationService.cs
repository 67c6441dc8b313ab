/*
 * Creates and inserts employment classifications through an EmploymentClassificationService built
 * on the given database. GetNewItem returns an unsaved classification whose description is set
 * exactly as given, without trimming. Insert hands the item to the service's InsertItem and
 * returns what that call returns.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;

namespace VALNEVIK.Huxley.Services.EasyAdd
{
    public class EasyAddEmploymentClassificationService : IEasyAddEmploymentClassificationService
    {
        private readonly EmploymentClassificationService _service;

        public EasyAddEmploymentClassificationService(CompanyFileDatabase database)
        {
            _service = new EmploymentClassificationService(database);
        }

        public IEmploymentClassification GetNewItem(string description)
        {
            var item = _service.GetNewItem();
            item.Description = description;
            return item;
        }

        public IEmploymentClassification Insert(IEmploymentClassification item)
        {
            return _service.InsertItem(item);
        }
    }
}

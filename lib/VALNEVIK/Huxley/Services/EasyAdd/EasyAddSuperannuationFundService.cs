/*
 * Creates and inserts superannuation funds through a SuperannuationFundService built on the given
 * database. GetNewItem returns an unsaved fund whose description is set exactly as given, without
 * trimming. Insert hands the item to the service's InsertItem and returns what that call returns
 * for the new fund.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;

namespace VALNEVIK.Huxley.Services.EasyAdd
{
    public class EasyAddSuperannuationFundService : IEasyAddSuperannuationFundService
    {
        private readonly SuperannuationFundService _service;

        public EasyAddSuperannuationFundService(CompanyFileDatabase database)
        {
            _service = new SuperannuationFundService(database);
        }

        public ISuperannuationFund GetNewItem(string description)
        {
            var item = _service.GetNewItem();
            item.Description = description;
            return item;
        }

        public ISuperannuationFund Insert(ISuperannuationFund item)
        {
            return _service.InsertItem(item);
        }
    }
}

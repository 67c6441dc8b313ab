/*
 * Creates and inserts referral sources through a ReferralSourceService built on the given
 * database. GetNewItem returns an unsaved referral source whose description is set exactly as
 * given, without trimming. Insert hands the item to the service's InsertItem and returns what that
 * call returns.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;

namespace VALNEVIK.Huxley.Services.EasyAdd
{
    public class EasyAddReferralSourceService : IEasyAddReferralSourceService
    {
        private readonly ReferralSourceService _service;

        public EasyAddReferralSourceService(CompanyFileDatabase database)
        {
            _service = new ReferralSourceService(database);
        }

        public IReferralSource GetNewItem(string description)
        {
            var item = _service.GetNewItem();
            item.Description = description;
            return item;
        }

        public IReferralSource Insert(IReferralSource item)
        {
            return _service.InsertItem(item);
        }
    }
}

using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.EasyAdd
{
    /// <summary>Adds a referral source straight from the text typed into its lookup.</summary>
    public interface IEasyAddReferralSourceService : IServiceBase
    {
        IReferralSource GetNewItem(string description);
        IReferralSource Insert(IReferralSource item);
    }
}

using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.EasyAdd
{
    /// <summary>Adds a superannuation fund straight from the text typed into its lookup.</summary>
    public interface IEasyAddSuperannuationFundService : IServiceBase
    {
        ISuperannuationFund GetNewItem(string description);
        ISuperannuationFund Insert(ISuperannuationFund item);
    }
}

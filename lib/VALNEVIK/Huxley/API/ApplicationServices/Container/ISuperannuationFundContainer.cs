using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    /// <summary>A superannuation fund to save, with the sign-in token a new pay-super self-managed fund is registered under.</summary>
    public interface ISuperannuationFundContainer : IObjectContainer
    {
        ISuperannuationFund SuperannuationFund { get; set; }
        string AuthenticationToken { get; set; }
    }
}

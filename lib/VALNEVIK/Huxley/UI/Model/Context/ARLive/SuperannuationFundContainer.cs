/*
 * Pairs a superannuation fund with the authentication token used alongside it; both start null.
 */
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    public class SuperannuationFundContainer : ISuperannuationFundContainer
    {
        public ISuperannuationFund SuperannuationFund { get; set; }
        public string AuthenticationToken { get; set; }
    }
}

using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Utilities.ARLive.ABN;
using VALNEVIK.Huxley.Utilities.OAuth;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    /// <summary>The session of a superannuation fund screen: the fund product list, the ABN lookup and the fund to save.</summary>
    public interface ISuperannuationFundContext : IUIContext, IOAuthResultProvider
    {
        ISuperProductsListStore SuperProductsListStore { get; }
        bool FailedToLoadSuperProductsList { get; }
        ISuperannuationFundContainer GetContainerObject(int fundId);
        ISuperannuationFundContainer GetNewContainerObject();
        AbnOnLineInformation GetAbnOnLineInformation(string abn);
    }
}

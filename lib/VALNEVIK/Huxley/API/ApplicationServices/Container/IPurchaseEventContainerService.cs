namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    /// <summary>The online bill payment service's answer for a bill that came in through the in tray.</summary>
    public interface IPurchaseEventContainerService : VALNEVIK.Huxley.API.Services.Core.IServiceBase
    {
        /// <summary>How the in tray document's bill can be paid online; null when it cannot.</summary>
        IPayBillOnlineData GetPayBillOnlineData(string inTrayDocumentId);
    }
}

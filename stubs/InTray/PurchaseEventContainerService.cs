// Stand-in for the online bill payment service that says how a bill received in the in tray can be
// paid online. It cannot be reached here, so no bill can be paid online.
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.InTray
{
    public class PurchaseEventContainerService : IPurchaseEventContainerService
    {
        public PurchaseEventContainerService(CompanyFileDatabase database)
        {
        }

        public IPayBillOnlineData GetPayBillOnlineData(string inTrayDocumentId)
        {
            return null;
        }
    }
}

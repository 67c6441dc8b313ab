// Stand-in for the online invoice service that gives the links at which customers view and pay
// an invoice online. It cannot be reached here, so no link can be had.
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Popeye;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Popeye
{
    public class PopeyeService : IPopeyeService
    {
        public PopeyeService(CompanyFileDatabase database)
        {
        }

        public IOnlineInvoiceCopyLink GetOnlineInvoiceCopyLink(PopeyeAPIOnlineInvoiceCopyLinkInfo parameters)
        {
            throw new HuxleyPopeyeServiceException(ExceptionCodes.GettingInvoiceOnlineTransactionException);
        }
    }
}

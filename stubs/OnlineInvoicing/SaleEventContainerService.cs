// Stand-in for the online invoice service's page of a recorded invoice. It cannot be reached here,
// so no page can be had.
using System;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Popeye
{
    public class SaleEventContainerService : ISaleEventContainerService
    {
        public SaleEventContainerService(CompanyFileDatabase database)
        {
        }

        public string GetOnlineInvoicePrivateUrl(Guid invoiceUid)
        {
            throw new HuxleyPopeyeServiceException(ExceptionCodes.CannotGetAnOnlineInvoiceLink);
        }
    }
}

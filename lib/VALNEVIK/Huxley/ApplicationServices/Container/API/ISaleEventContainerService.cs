using System;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The online invoice service's page of a recorded invoice.</summary>
    public interface ISaleEventContainerService : IServiceBase
    {
        /// <summary>The address of the invoice's own page at the online invoice service.</summary>
        string GetOnlineInvoicePrivateUrl(Guid invoiceUid);
    }
}

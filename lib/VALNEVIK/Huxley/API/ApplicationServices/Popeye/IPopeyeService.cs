using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.ApplicationServices.Popeye
{
    /// <summary>The online invoice service: the links at which customers view and pay an invoice online.</summary>
    public interface IPopeyeService : IServiceBase
    {
        IOnlineInvoiceCopyLink GetOnlineInvoiceCopyLink(PopeyeAPIOnlineInvoiceCopyLinkInfo parameters);
    }
}

/*
 * Has a single call, which returns the send e-mail profile the company uses by default.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    /// <summary>The company's send e-mail profiles.</summary>
    public interface ICompanySendEmailProfileContainerService : IServiceBase
    {
        ICompanySendEmailProfile GetCompanyDefaultSendEmailProfile();
    }
}

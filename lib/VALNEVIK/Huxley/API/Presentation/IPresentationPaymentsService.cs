/*
 * A payments service interface with no members beyond those of its base.
 */
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Presentation
{
    public interface IPresentationPaymentsService : IServiceBase
    {
    }
}

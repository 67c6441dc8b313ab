using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.Presentation.API
{
    /// <summary>Read-only summaries of company data for lists.</summary>
    public interface IPresentationService : IServiceBase
    {
    }
}

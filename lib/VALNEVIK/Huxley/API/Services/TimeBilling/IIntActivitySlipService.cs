using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.TimeBilling
{
    /// <summary>The activity slips of the company file.</summary>
    public interface IIntActivitySlipService : IServiceBase
    {
    }
}

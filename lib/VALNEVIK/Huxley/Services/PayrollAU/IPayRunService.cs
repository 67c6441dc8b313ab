using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.Services.PayrollAU
{
    /// <summary>The pay runs being processed.</summary>
    public interface IPayRunService : IBusinessObjectService<IPayRun>, IDeletingService
    {
    }
}

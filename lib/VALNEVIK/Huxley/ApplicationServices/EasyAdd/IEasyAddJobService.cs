using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.EasyAdd
{
    /// <summary>Adds a job straight from the job number typed into its lookup.</summary>
    public interface IEasyAddJobService : IServiceBase
    {
        IJob GetNewItem(string identifier, string name);
        IJob Insert(IJob item);
    }
}

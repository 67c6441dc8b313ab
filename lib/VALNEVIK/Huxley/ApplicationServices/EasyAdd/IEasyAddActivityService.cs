using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.EasyAdd
{
    /// <summary>Adds an activity straight from the activity ID typed into its lookup.</summary>
    public interface IEasyAddActivityService : IServiceBase
    {
        IActivity GetNewItem(string identifier, string name);
        IActivity Insert(IActivity item);
    }
}

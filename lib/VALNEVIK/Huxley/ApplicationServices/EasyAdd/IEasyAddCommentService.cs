using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.EasyAdd
{
    /// <summary>Adds a comment straight from the text typed into its lookup.</summary>
    public interface IEasyAddCommentService : IServiceBase
    {
        IComment GetNewItem(string description);
        IComment Insert(IComment item);
    }
}

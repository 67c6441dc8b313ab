/*
 * Gives bank feed rules the generic contract together with deletion and validation, and adds no
 * members.
 */
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.BankFeeds
{
    public interface IBankFeedRuleService : IBusinessObjectService<IBankFeedRule>, IDeletingService, IValidator
    {
    }
}

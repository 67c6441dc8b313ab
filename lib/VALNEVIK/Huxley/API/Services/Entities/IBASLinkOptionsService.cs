/*
 * Checks whether BAS link options exist, reads them, makes a blank set, and saves a set, returning
 * an options object. It also validates them.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface IBASLinkOptionsService : IServiceBase, IValidator
    {
        bool HasBASLinkOptions();
        IBASLinkOptions GetBASLinkOptions();
        IBASLinkOptions GetNewBASLinkOptions();
        IBASLinkOptions SetBASLinkOptions(IBASLinkOptions options);
    }
}

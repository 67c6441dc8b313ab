/*
 * Reads the stored NZGST return options, makes a blank set, and saves a set, returning an options
 * object.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface INZGSTReturnOptionsService : IServiceBase
    {
        INZGSTReturnOptions GetNZGSTReturnOptions();
        INZGSTReturnOptions GetNewNZGSTReturnOptions();
        INZGSTReturnOptions SetNZGSTReturnOptions(INZGSTReturnOptions options);
    }
}

/*
 * Declares the location queries: the list of location summary rows, and a yes-or-no answer from
 * IsMultiLocation.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Presentation.API
{
    public interface IPresentationLocationService : IServiceBase
    {
        IEnumerable<ILocationSummary> GetLocationList();
        bool IsMultiLocation();
    }
}

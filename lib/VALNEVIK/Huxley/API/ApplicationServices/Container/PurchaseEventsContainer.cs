/*
 * Holds purchase event projections in a list that starts out empty rather than null.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    public class PurchaseEventsContainer
    {
        public IList<IPurchaseEventProjection> PurchaseEvents { get; set; } = new List<IPurchaseEventProjection>();
    }
}

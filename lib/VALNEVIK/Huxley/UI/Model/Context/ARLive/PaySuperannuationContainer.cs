/*
 * Holds one pay superannuation event with its summaries, the next event id, the batch payment and
 * an authentication token.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    public class PaySuperannuationContainer : IPaySuperannuationContainer
    {
        public IPaySuperannuationEvent PaySuperannuationEvent { get; set; }
        /// <summary>
        /// Starts as an empty list so callers can add summaries without a null check; the other
        /// members start null.
        /// </summary>
        public IList<IPaySuperSummaryProjection> PaySuperannuationSummaryList { get; set; } = new List<IPaySuperSummaryProjection>();
        public string NextEventId { get; set; }
        public IPaySuperBatchPayment BatchPayment { get; set; }
        public string AuthenticationToken { get; set; }
    }
}

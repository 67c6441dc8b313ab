using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    /// <summary>The pay superannuation screen's records: the payment, the superannuation it can pay, its batch and the signed-in user's token.</summary>
    public interface IPaySuperannuationContainer : IObjectContainer
    {
        IPaySuperannuationEvent PaySuperannuationEvent { get; set; }
        IList<IPaySuperSummaryProjection> PaySuperannuationSummaryList { get; }
        string NextEventId { get; }
        IPaySuperBatchPayment BatchPayment { get; set; }
        string AuthenticationToken { get; set; }
    }
}

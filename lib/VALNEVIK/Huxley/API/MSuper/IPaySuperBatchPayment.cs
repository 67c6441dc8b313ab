using System;

namespace VALNEVIK.Huxley.API.MSuper
{
    /// <summary>The batch a superannuation payment was sent to the super payment service as (no id when it was not sent), its status and the authorisation under way.</summary>
    public interface IPaySuperBatchPayment
    {
        Guid? BatchPaymentId { get; set; }
        int PaySuperRecordId { get; set; }
        BatchPaymentStatus BatchPaymentStatus { get; set; }
        IPaymentAuthorisation CurrentAuthorisation { get; set; }
    }
}

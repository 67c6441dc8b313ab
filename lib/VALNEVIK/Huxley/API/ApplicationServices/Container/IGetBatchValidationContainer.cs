using System;

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    /// <summary>A request to the super payment service for what it finds wrong with a batch, with the signed-in user's token.</summary>
    public interface IGetBatchValidationContainer
    {
        Guid? BatchPaymentId { get; set; }
        string AuthenticationToken { get; set; }
    }
}

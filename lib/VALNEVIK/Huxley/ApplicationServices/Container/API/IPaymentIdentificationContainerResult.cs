namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The payment identification service's answer to a request.</summary>
    public interface IPaymentIdentificationContainerResult
    {
    }
}

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A request to the payment identification service to find how documents can be paid.</summary>
    public interface IPaymentIdentificationContainer
    {
    }
}

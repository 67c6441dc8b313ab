namespace VALNEVIK.Huxley.API.Enums.OnlinePayments
{
    /// <summary>Where a payment identification request comes from.</summary>
    public enum OperationSourceType
    {
        EmailWebFlow,
        UserInterface,
        Customer,
        Email,
        Desktop
    }
}

namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>Which button closed the offer of paying invoices in parts.</summary>
    public enum SplitPaymentsFakeDoorTestingEventType
    {
        None,
        RegisteredClick,
        NotForMeClick
    }
}

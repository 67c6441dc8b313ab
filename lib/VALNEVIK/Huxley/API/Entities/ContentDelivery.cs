namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>How sent documents reach the customer.</summary>
    public enum ContentDelivery
    {
        Email
    }
}

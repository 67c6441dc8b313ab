namespace VALNEVIK.Huxley.API.Entities.Notification
{
    /// <summary>One recipient of a sent e-mail and how its delivery stands.</summary>
    public class EmailDeliveryInfo
    {
        public string Email { get; set; }
        public string Status { get; set; }
    }
}

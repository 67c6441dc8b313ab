namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    /// <summary>What the online bill payment service knows of an in tray bill, for paying it online.</summary>
    public interface IPayBillOnlineData
    {
        /// <summary>Where the bill can be paid online.</summary>
        string Url { get; }
        string Label { get; }
        string MessageTitle { get; }
        string MessageContent { get; }
    }
}

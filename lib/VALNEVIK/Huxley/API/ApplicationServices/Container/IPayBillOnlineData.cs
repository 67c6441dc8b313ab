namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    /// <summary>What the online bill payment service knows of an in tray bill, for paying it online.</summary>
    public interface IPayBillOnlineData
    {
    }
}

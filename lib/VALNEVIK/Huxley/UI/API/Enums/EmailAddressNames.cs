namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>The five addresses of a card an e-mail can go to.</summary>
    public enum EmailAddressNames
    {
        Address1,
        Address2,
        Address3,
        Address4,
        Address5
    }
}

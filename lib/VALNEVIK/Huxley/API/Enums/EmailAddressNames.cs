namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The five addresses of a card, in order.</summary>
    public enum EmailAddressNames
    {
        Address1,
        Address2,
        Address3,
        Address4,
        Address5
    }
}

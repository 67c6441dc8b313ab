namespace VALNEVIK.Huxley.API.Core
{
    /// <summary>The names of the properties a transaction can carry.</summary>
    public static class EventPropertyKeys
    {
        public const string CreatedByScreen = "CreatedByScreen";
        public const string IsTaxInclusiveOnScreen = "IsTaxInclusiveOnScreen";
    }
}

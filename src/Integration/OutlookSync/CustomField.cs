namespace VALNEVIK.Huxley.UI.Controllers.Integration.OutlookSync
{
    /// <summary>The contact fields a card's custom list can be synchronised into.</summary>
    public enum CustomField
    {
        None,
        Anniversary,
        Spouse,
        Birthday,
        Categories
    }
}

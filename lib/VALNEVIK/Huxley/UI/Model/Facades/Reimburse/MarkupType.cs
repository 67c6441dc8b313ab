namespace VALNEVIK.Huxley.UI.Model.Facades.Reimburse
{
    /// <summary>Whether the markup applies to the ticked expenses or to all of them.</summary>
    public enum MarkupType
    {
        Selected,
        All
    }
}

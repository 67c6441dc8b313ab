namespace VALNEVIK.Huxley.UI.Model.Blocks
{
    /// <summary>The screen a transaction was made on, as kept in its CreatedByScreen property.</summary>
    public enum EventScreen
    {
        Pricing = 27
    }
}

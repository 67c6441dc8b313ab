namespace VALNEVIK.Huxley.UI.Model.Blocks
{
    /// <summary>The screen a transaction was made on, as kept in its CreatedByScreen property (a discount taken is 33, as the apply-to-purchase screen marks it).</summary>
    public enum EventScreen
    {
        Pricing = 33
    }
}

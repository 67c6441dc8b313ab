namespace VALNEVIK.Huxley.UI.Model.Facades.Reimburse
{
    /// <summary>Which way a marked-up price moves to its rounding step.</summary>
    public enum RoundingDirection
    {
        Normal,
        Up,
        Down
    }
}

namespace VALNEVIK.Huxley.UI.Common.Base
{
    /// <summary>Which way a marked-up price moves to its rounding step.</summary>
    public enum RoundingDirection
    {
        Normal,
        Up,
        Down
    }
}

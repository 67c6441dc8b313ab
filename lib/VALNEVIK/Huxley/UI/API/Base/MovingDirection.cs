namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>Which way an assistant moves between its pages.</summary>
    public enum MovingDirection
    {
        Forward,
        Backward,
    }
}

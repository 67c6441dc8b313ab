namespace VALNEVIK.Huxley.UI.API.Attributes
{
    /// <summary>Whether a controller's screen opens at start up.</summary>
    public enum StartupScreen
    {
        NotSet
    }
}

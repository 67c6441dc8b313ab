namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>The running program.</summary>
    public interface IUIApplication
    {
        string VersionDescription { get; }
    }
}

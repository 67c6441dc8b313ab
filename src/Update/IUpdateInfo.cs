namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    /// <summary>An update of the program on offer: its version and what it brings, as a page.</summary>
    public interface IUpdateInfo
    {
        string NewVersion { get; }
        string ReleaseNotesHtml { get; }
    }
}

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    /// <summary>Where a stored document can be downloaded from; null when it cannot.</summary>
    public interface IPdfViewerContainer
    {
        string FileUrl { get; }
    }
}

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>The licence state of the open company file.</summary>
    public interface IUICompanyFileLicence
    {
        bool IsTutorialFile { get; }
        System.Guid? DataFileGuid { get; }
        string SerialNumber { get; }
    }
}

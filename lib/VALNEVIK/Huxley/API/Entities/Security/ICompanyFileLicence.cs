namespace VALNEVIK.Huxley.API.Entities.Security
{
    /// <summary>A company file's licence as the licence server confirms it.</summary>
    public interface ICompanyFileLicence
    {
        bool IsActivated { get; }
    }
}

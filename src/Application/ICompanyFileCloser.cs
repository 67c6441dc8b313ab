namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    /// <summary>An interface for a class / object capable of closing a company file.</summary>
    public interface ICompanyFileCloser
    {
        /// <summary>Close the company file.</summary>
        /// <param name="doBackupCheck">Perform the backup check prior to closing the company file (default true).</param>
        /// <returns>True if the file is closed.</returns>
        bool CloseCompanyFile(bool doBackupCheck = true);
    }
}

namespace VALNEVIK.Huxley.MsOffice.Integration
{
    /// <summary>Writes rows of merge data to a file.</summary>
    public interface IDataExtractor
    {
        void ExportToDataFile(string fileName);
    }
}

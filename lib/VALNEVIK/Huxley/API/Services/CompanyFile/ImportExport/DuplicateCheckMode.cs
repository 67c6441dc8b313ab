namespace VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport
{
    /// <summary>How an import tells a record already in the file: not at all, or by its description.</summary>
    public enum DuplicateCheckMode
    {
        None,
        Description
    }
}

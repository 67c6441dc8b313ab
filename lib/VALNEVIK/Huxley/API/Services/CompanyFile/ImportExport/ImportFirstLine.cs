namespace VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport
{
    /// <summary>What an import file's first line holds: a record, or the names of its fields (in the program's order or any order).</summary>
    public enum ImportFirstLine
    {
        Data,
        InOrderHeader,
        OutOrderHeader
    }
}

namespace VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport
{
    /// <summary>What became of one imported record.</summary>
    public enum ImportResultType
    {
        Success,
        ValidationWarning,
        ValidationError,
        Failed,
        Warning,
    }
}

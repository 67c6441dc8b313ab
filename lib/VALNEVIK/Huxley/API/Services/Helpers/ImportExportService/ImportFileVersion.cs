namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>Which program wrote an import file: this one, or the older one whose files start with a "{}" line.</summary>
    public enum ImportFileVersion
    {
        Huxley,
        Premier
    }
}

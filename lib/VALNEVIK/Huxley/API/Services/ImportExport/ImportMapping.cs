namespace VALNEVIK.Huxley.API.Services.ImportExport
{
    /// <summary>Which column of an import file fills which field of a record.</summary>
    public class ImportMapping
    {
        public int ColumnIndex { get; set; }
        public string HeaderName { get; set; }
        public string PropertyName { get; set; }
    }
}

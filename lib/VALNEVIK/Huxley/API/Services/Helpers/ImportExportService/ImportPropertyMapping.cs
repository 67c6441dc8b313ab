namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>A field of the record being imported and the file column (and its heading) matched to it; -1 when none is.</summary>
    public class ImportPropertyMapping
    {
        public string Property { get; set; }
        public string Header { get; set; }
        public int ColumnIndex { get; set; } = -1;
    }
}

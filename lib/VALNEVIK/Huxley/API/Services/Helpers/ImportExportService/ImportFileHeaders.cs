using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>An import file's column names (or numbers), its count of lines and the program that wrote it.</summary>
    public class ImportFileHeaders
    {
        public IList<string> Headers { get; set; }
        public int LinesCount { get; set; }
        public ImportFileVersion Version { get; set; }
    }
}

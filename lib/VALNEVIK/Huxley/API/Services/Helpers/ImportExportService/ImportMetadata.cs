using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>Every kind of record that can be imported.</summary>
    public class ImportMetadata
    {
        public IList<ImportTypeMetadata> TypeMetadata { get; set; } = new List<ImportTypeMetadata>();
    }
}

using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>A kind of record that can be imported, with its fields.</summary>
    public class ImportTypeMetadata
    {
        public ImportExportTypes Type { get; set; }
        public ImportExportSubTypes SubType { get; set; }
        public IList<ImportIdentifierMetadata> Identifiers { get; set; } = new List<ImportIdentifierMetadata>();
        public IList<ImportPropertyMetadata> Properties { get; set; } = new List<ImportPropertyMetadata>();
    }
}

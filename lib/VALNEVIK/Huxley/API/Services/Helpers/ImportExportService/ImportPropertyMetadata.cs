using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>A field a kind of record can be imported with.</summary>
    public class ImportPropertyMetadata
    {
        public ImportExportAttributeName Attribute { get; set; }
        /// <summary>The record's field the column fills.</summary>
        public string Label { get; set; }
        public bool IsMandatory { get; set; }
        public int KeyGroup { get; set; }
        public string PremierLabel { get; set; }
        public IList<ImportFileVersion> RestrictToFileVersions { get; set; } = new List<ImportFileVersion>();
    }
}

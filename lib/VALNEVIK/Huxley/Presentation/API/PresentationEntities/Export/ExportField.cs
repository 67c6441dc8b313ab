/*
 * Pairs a fixed export attribute with a column heading that starts as the attribute's enum name
 * and can be renamed afterwards.
 */
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities.Export
{
    /// <summary>A field an export can write, and its column heading.</summary>
    public class ExportField : IExportField
    {
        public ExportField(ImportExportAttributeName attribute)
        {
            ImportExportAttribute = attribute;
            Name = attribute.ToString();
        }

        public ImportExportAttributeName ImportExportAttribute { get; }

        public string Name { get; set; }
    }
}

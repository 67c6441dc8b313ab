using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;

namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>A field of the record being imported and the file column (and its heading) matched to it; -1 when none is.</summary>
    public class ImportPropertyMapping
    {
        public ImportPropertyMapping()
        {
        }

        /// <summary>A column of the import file.</summary>
        public ImportPropertyMapping(int columnIndex, string header)
        {
            ColumnIndex = columnIndex;
            Header = header;
        }

        /// <summary>A field of the record, at its place in the list of fields.</summary>
        public ImportPropertyMapping(int index, string property, bool isMandatory, bool isKey)
        {
            Index = index;
            Property = property;
            IsMandatory = isMandatory;
            IsKey = isKey;
        }

        public string Property { get; set; }
        public string Header { get; set; }
        public int ColumnIndex { get; set; } = -1;
        public int Index { get; set; }
        public bool IsMandatory { get; set; }
        public bool IsKey { get; set; }
        public ImportExportAttributeName Attribute { get; set; }
        public string LocalizedProperty { get; set; }
        public string PremierLabel { get; set; }
        public bool IsPremierOnly { get; set; }
        public bool IsPremierImportFile { get; set; }

        /// <summary>The name the field is shown and matched under: the older program's label for its files, else the field's text.</summary>
        public string DisplayProperty => (IsPremierImportFile ? PremierLabel : null) ?? LocalizedProperty ?? Property;
    }
}

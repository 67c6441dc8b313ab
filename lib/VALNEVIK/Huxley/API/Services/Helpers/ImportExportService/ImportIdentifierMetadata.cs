using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>A way of telling imported records apart and the fields it needs.</summary>
    public class ImportIdentifierMetadata
    {
        public IdentifyBy IdentifyBy { get; set; }
        public IList<string> RequiredProperties { get; set; }
    }
}

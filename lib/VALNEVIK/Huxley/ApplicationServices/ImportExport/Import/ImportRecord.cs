using System.Collections.Generic;

namespace VALNEVIK.Huxley.ApplicationServices.ImportExport.Import
{
    /// <summary>One record of an import file: the fields of each of its lines.</summary>
    public class ImportRecord
    {
        public IList<string[]> Fields { get; } = new List<string[]>();
    }
}

using System;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>The revision of the tax table file last loaded into the company file.</summary>
    public class TaxTableData
    {
        public DateTime? RevisionDate { get; set; }
    }
}

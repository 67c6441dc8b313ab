using System.Collections.Generic;

namespace VALNEVIK.Huxley.BusinessLayer.Payroll
{
    /// <summary>A tax table file as read: its header and its tax scales.</summary>
    public class TaxTableFile
    {
        public TaxTableFileHeader Header { get; set; } = new TaxTableFileHeader();
        public List<TaxTableFileScale> Scales { get; set; } = new List<TaxTableFileScale>();
    }
}

using System;

namespace VALNEVIK.Huxley.BusinessLayer.Payroll
{
    /// <summary>The oldest program version that may load the file, and the tables' revision.</summary>
    public class TaxTableFileHeader
    {
        public Version MinProductVersion { get; set; } = new Version(0, 0);
        public TaxTableVersion TaxTableVersion { get; set; } = new TaxTableVersion();
    }
}

using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.BusinessLayer.Payroll
{
    /// <summary>One tax scale of the file, named as the tax table it loads into.</summary>
    public class TaxTableFileScale
    {
        public string Description { get; set; }
        public List<TaxTableLine> Lines { get; set; } = new List<TaxTableLine>();
    }
}

using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>
    /// A tax scale: for weekly earnings under each line's limit, the tax withheld is
    /// earnings times CoefficientA less CoefficientB.
    /// </summary>
    public interface ITaxTable : IAggregateRoot
    {
        string Description { get; set; }
        int ChangeCtr { get; set; }
        List<TaxTableLine> Lines { get; set; }
    }
}

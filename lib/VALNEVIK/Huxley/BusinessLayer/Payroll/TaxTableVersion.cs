/*
 * Holds a tax table's revision date; the default DateTime means none was read.
 */
using System;

namespace VALNEVIK.Huxley.BusinessLayer.Payroll
{
    public class TaxTableVersion
    {
        public DateTime RevisionDate { get; set; }
    }
}

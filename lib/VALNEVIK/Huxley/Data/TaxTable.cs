/*
 * A tax table with a description, ChangeCtr and lines that start as an empty list; IsNew holds
 * only while Id is 0.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    public class TaxTable : ITaxTable
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string Description { get; set; }
        public int ChangeCtr { get; set; }
        public List<TaxTableLine> Lines { get; set; } = new List<TaxTableLine>();
    }
}

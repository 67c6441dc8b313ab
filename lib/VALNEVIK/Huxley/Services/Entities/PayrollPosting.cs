using VALNEVIK.Huxley.Data;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>A line of a pay's (or a liability payment's) journal posted for one of its payroll categories, which its journal line then names.</summary>
    public class PayrollPosting : GeneralJournalLine
    {
        public int? PayrollCategoryId { get; set; }
    }
}

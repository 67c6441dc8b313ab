/*
 * A flat summary row that combines an employee's name, CardId and TFN with CompanyName and ABN and
 * the employee's super fund fields. SuperFundId is nullable, so a row can exist without a fund id.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class EmployeeSuperFundSummary : IEmployeeSuperFundSummary
    {
        public int Id { get; set; }
        public string EmployeeName { get; set; }
        public string CardId { get; set; }
        public string TFN { get; set; }
        public string CompanyName { get; set; }
        public string ABN { get; set; }
        public int? SuperFundId { get; set; }
        public string SuperFundName { get; set; }
        public string SuperFundNum { get; set; }
        public string SuperFundContactPhone { get; set; }
        public string SuperFundWWW { get; set; }
    }
}

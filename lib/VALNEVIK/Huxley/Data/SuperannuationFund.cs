/*
 * A superannuation fund record serving as entity, lookup and summary: description, product id,
 * name and ABN, fund identifier, contact phone and website, employer membership number, fund type,
 * bank and account numbers, electronic service address and fund address. IsPaySuperFund is a plain
 * flag, and IsNew holds only while Id is 0.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class SuperannuationFund : ISuperannuationFund, ISuperannuationFundLookup, ISuperannuationFundSummary
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string Description { get; set; }
        public string SuperProductId { get; set; }
        public string ContactPhoneNumber { get; set; }
        public string Website { get; set; }
        public string EmployerMembershipNumber { get; set; }
        public SuperannuationFundType FundType { get; set; }
        public string SuperProductName { get; set; }
        public string SuperProductAbn { get; set; }
        public string SuperFundIdentifier { get; set; }
        public bool IsPaySuperFund { get; set; }
        public string BankNumber { get; set; }
        public string AccountNumber { get; set; }
        public string ElectronicServiceAddress { get; set; }
        public string FundAddress { get; set; }
    }
}

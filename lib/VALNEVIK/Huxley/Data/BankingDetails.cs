/*
 * Holds bank account details: account name and number, ABA account number, bank number, and three
 * further detail fields.
 */
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.Data
{
    public class BankingDetails : IBankingDetails
    {
        public string AccountName { get; set; }
        public string ABAAccountNumber { get; set; }
        public string AccountNumber { get; set; }
        public string BankNumber { get; set; }
        public string Detail1 { get; set; }
        public string Detail2 { get; set; }
        public string Detail3 { get; set; }
    }
}

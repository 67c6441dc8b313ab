using System;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class JournalTransaction : IJournalTransaction
    {
        public int AccountId { get; set; }
        public DateTime Date { get; set; }
        public string Memo { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
    }
}

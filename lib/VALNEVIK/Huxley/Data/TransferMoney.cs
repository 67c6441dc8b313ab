/*
 * Holds one money transfer and shows it to the event interfaces under their own names:
 * TransferDate becomes DateOccurred, and AccountFromId and AccountToId become FromAccountId and
 * ToAccountId.
 */
using System;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class TransferMoney : ITransferMoneyEvent
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string EventId { get; set; }
        public DateTime? TransferDate { get; set; }
        public decimal Amount { get; set; }
        public string Memo { get; set; }
        public int? AccountFromId { get; set; }
        public int? AccountToId { get; set; }

        /// <summary>
        /// A missing transfer date reads as default(DateTime), the minimum date, through both
        /// interfaces.
        /// </summary>
        DateTime IBusinessEventBase.DateOccurred => TransferDate ?? default(DateTime);

        DateTime ITransferMoneyEvent.DateOccurred
        {
            get { return TransferDate ?? default(DateTime); }
            set { TransferDate = value; }
        }

        int? ITransferMoneyEvent.FromAccountId => AccountFromId;

        int? ITransferMoneyEvent.ToAccountId => AccountToId;
    }
}

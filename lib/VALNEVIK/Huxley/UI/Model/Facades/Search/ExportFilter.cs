/*
 * Keeps every choice of the export screen in its own fields and implements property-change
 * notification directly instead of wrapping an entity. It implements the journal, account, card
 * and status criteria interfaces, so one instance can be handed to each export as whichever
 * criteria it needs. Every edit made on screen is then seen by all of them.
 */
using System;
using System.ComponentModel;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;

namespace VALNEVIK.Huxley.UI.Model.Facades.Search
{
    /// <summary>The export screen's choice of records: dates, balances, card identifiers and postcode, sale and purchase status, journals.</summary>
    public class ExportFilter : INotifyPropertyChanged, IExportJournalCriteria, IExportAccountCriteria, IExportCardCriteria, IExportStatusCriteria
    {
        /// <summary>
        /// Until set, both dates are null, the whole-number fields are 0 and each enum field holds
        /// its zero value.
        /// </summary>
        private DateTime? _fromDate;
        private DateTime? _toDate;
        private int _balanceAsOfMonth;
        private int _balanceAsOfFY;
        private ThirteenPeriodOptions _thirteenPeriodOption;
        private string _identifiers;
        private string _postcode;
        private ExportSaleRegisterType _saleStatus;
        private ExportPurchaseRegisterType _purchaseStatus;
        private SourceJournal _sourceJournal;
        private ReceiptJournalType _receiptJournalType;
        private DisbursementJournalType _disbursementJournalType;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each setter stores the value and notifies, even when the value is unchanged. No setter
        /// checks its value, so a FromDate later than ToDate is kept as given.
        /// </summary>
        public DateTime? FromDate
        {
            get { return _fromDate; }
            set
            {
                _fromDate = value;
                OnPropertyChanged(nameof(FromDate));
            }
        }

        public DateTime? ToDate
        {
            get { return _toDate; }
            set
            {
                _toDate = value;
                OnPropertyChanged(nameof(ToDate));
            }
        }

        /// <summary>
        /// Taken as given: nothing here limits the month or the financial year to a range.
        /// </summary>
        public int BalanceAsOfMonth
        {
            get { return _balanceAsOfMonth; }
            set
            {
                _balanceAsOfMonth = value;
                OnPropertyChanged(nameof(BalanceAsOfMonth));
            }
        }

        public int BalanceAsOfFY
        {
            get { return _balanceAsOfFY; }
            set
            {
                _balanceAsOfFY = value;
                OnPropertyChanged(nameof(BalanceAsOfFY));
            }
        }

        public ThirteenPeriodOptions ThirteenPeriodOption
        {
            get { return _thirteenPeriodOption; }
            set
            {
                _thirteenPeriodOption = value;
                OnPropertyChanged(nameof(ThirteenPeriodOption));
            }
        }

        /// <summary>
        /// Kept as one string exactly as typed; nothing here splits or trims it.
        /// </summary>
        public string Identifiers
        {
            get { return _identifiers; }
            set
            {
                _identifiers = value;
                OnPropertyChanged(nameof(Identifiers));
            }
        }

        public string Postcode
        {
            get { return _postcode; }
            set
            {
                _postcode = value;
                OnPropertyChanged(nameof(Postcode));
            }
        }

        public ExportSaleRegisterType SaleStatus
        {
            get { return _saleStatus; }
            set
            {
                _saleStatus = value;
                OnPropertyChanged(nameof(SaleStatus));
            }
        }

        public ExportPurchaseRegisterType PurchaseStatus
        {
            get { return _purchaseStatus; }
            set
            {
                _purchaseStatus = value;
                OnPropertyChanged(nameof(PurchaseStatus));
            }
        }

        /// <summary>
        /// The source journal and the two journal-type fields are separate, so setting one leaves
        /// the others as they were.
        /// </summary>
        public SourceJournal SourceJournal
        {
            get { return _sourceJournal; }
            set
            {
                _sourceJournal = value;
                OnPropertyChanged(nameof(SourceJournal));
            }
        }

        public ReceiptJournalType ReceiptJournalType
        {
            get { return _receiptJournalType; }
            set
            {
                _receiptJournalType = value;
                OnPropertyChanged(nameof(ReceiptJournalType));
            }
        }

        public DisbursementJournalType DisbursementJournalType
        {
            get { return _disbursementJournalType; }
            set
            {
                _disbursementJournalType = value;
                OnPropertyChanged(nameof(DisbursementJournalType));
            }
        }

        /// <summary>
        /// The null-conditional call reads the event once. With no subscribers nothing happens, and
        /// a handler removed meanwhile cannot cause a null reference.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}

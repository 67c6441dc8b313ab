/*
 * Wraps one remittance advice row for the print list, with a tick and a read-only flag kept only
 * in this object.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    public class UIPrintAdvicesSummary : UIObject<IPrintAdvicesSummary>, IUICheckable
    {
        private bool _checked;

        public UIPrintAdvicesSummary()
        {
        }

        public UIPrintAdvicesSummary(IPrintAdvicesSummary summary) : base(summary)
        {
        }

        public bool Checked
        {
            get => _checked;
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        public bool ReadOnly { get; set; }

        /// <summary>
        /// Each field reads through a null-conditional. With no business object, the fields yield
        /// 0, null or DateTime.MinValue instead of throwing.
        /// </summary>
        public int Id => BusinessObject?.Id ?? 0;

        public string ChequeNumber => BusinessObject?.ChequeNumber;

        public DateTime Date => BusinessObject?.Date ?? default(DateTime);

        public string Payee => BusinessObject?.Payee;

        public decimal Amount => BusinessObject?.Amount ?? 0;
    }
}

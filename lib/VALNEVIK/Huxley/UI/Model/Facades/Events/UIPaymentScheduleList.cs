using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>
    /// The payment schedule screen: the parts of the schedule in instalment order. The schedule
    /// can be kept only when its amounts add up to the invoice total and every part has a due date
    /// on or after the invoice date, each later than the one before.
    /// </summary>
    public class UIPaymentScheduleList : UIObject<PaymentScheduleEditData>
    {
        public UIPaymentScheduleList()
        {
        }

        public UIPaymentScheduleList(PaymentScheduleEditData data) : base(data)
        {
        }

        public decimal InvoiceTotal
        {
            get { return BusinessObject.InvoiceTotal; }
            set { BusinessObject.InvoiceTotal = value; OnPropertyChanged(nameof(InvoiceTotal)); }
        }

        public DateTime InvoiceOccurredDate
        {
            get { return BusinessObject.InvoiceOccurredDate; }
            set { BusinessObject.InvoiceOccurredDate = value; OnPropertyChanged(nameof(InvoiceOccurredDate)); }
        }

        public DateTime InvoiceDueDate
        {
            get { return BusinessObject.InvoiceDueDate; }
            set { BusinessObject.InvoiceDueDate = value; OnPropertyChanged(nameof(InvoiceDueDate)); }
        }

        public TermsPaymentType? InvoiceTermsPaymentType
        {
            get { return BusinessObject.InvoiceTermsPaymentType; }
            set { BusinessObject.InvoiceTermsPaymentType = value; OnPropertyChanged(nameof(InvoiceTermsPaymentType)); }
        }

        public bool IsPrepaidOrCod => InvoiceTermsPaymentType == TermsPaymentType.PreExpiryDate || InvoiceTermsPaymentType == TermsPaymentType.PostExpiryDate;

        /// <summary>Whether the parts are percentages of the total or instalment amounts; every part takes it.</summary>
        public InvoicePaymentScheduleType PaymentType
        {
            get { return BusinessObject.PaymentType; }
            set
            {
                BusinessObject.PaymentType = value;
                foreach (var schedule in Schedules)
                {
                    schedule.Type = value;
                }
                OnPropertyChanged(nameof(PaymentType));
            }
        }

        /// <summary>The number of equal parts chosen; -1 when the parts were set by hand.</summary>
        public int? SelectedPreset
        {
            get { return BusinessObject.SelectedPreset; }
            set { BusinessObject.SelectedPreset = value; OnPropertyChanged(nameof(SelectedPreset)); }
        }

        public IList<IInvoicePaymentSchedule> Schedules => BusinessObject.Schedules;

        public decimal TotalAllocated => Schedules.Sum(s => s.ReceivableAmount);

        public bool IsTotalAllocatedValid => Math.Round(TotalAllocated, 2) == Math.Round(InvoiceTotal, 2);

        public void SetSelectedPreset(int preset)
        {
            SelectedPreset = preset;
        }

        public void InitializeSchedules(IList<IInvoicePaymentSchedule> schedules)
        {
            BusinessObject.Schedules = schedules.OrderBy(s => s.InstallmentNumber).ToList();
            OnPropertyChanged(nameof(Schedules));
        }

        public void AddSchedule(IInvoicePaymentSchedule schedule)
        {
            Schedules.Add(schedule);
            OnPropertyChanged(nameof(Schedules));
        }

        /// <summary>Removes the part at the index; the parts after it move up a number.</summary>
        public void RemoveSchedule(int index)
        {
            if (index < 0 || index >= Schedules.Count)
            {
                return;
            }
            Schedules.RemoveAt(index);
            for (var i = 0; i < Schedules.Count; i++)
            {
                Schedules[i].InstallmentNumber = i + 1;
            }
            OnPropertyChanged(nameof(Schedules));
        }

        public IList<IInvoicePaymentSchedule> GetSchedulesToReturn()
        {
            return Schedules.OrderBy(s => s.InstallmentNumber).ToList();
        }

        /// <summary>Why the schedule can't be kept as it is; empty when it can.</summary>
        public string GetBlockingValidationMessage()
        {
            if (!IsTotalAllocatedValid)
            {
                return string.Format("The payments add up to {0:N2}, not the invoice total of {1:N2}.", TotalAllocated, InvoiceTotal);
            }
            if (Schedules.Any(s => s.DueDate == null))
            {
                return "Enter a due date for each payment.";
            }
            if (Schedules.Any(s => s.DueDate.Value.Date < InvoiceOccurredDate.Date))
            {
                return "A payment can't be due before the invoice date.";
            }
            var ordered = GetSchedulesToReturn();
            for (var i = 1; i < ordered.Count; i++)
            {
                if (ordered[i].DueDate.Value.Date <= ordered[i - 1].DueDate.Value.Date)
                {
                    return "Each payment must be due after the one before it.";
                }
            }
            return string.Empty;
        }
    }
}

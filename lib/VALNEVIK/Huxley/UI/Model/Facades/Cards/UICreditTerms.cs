/*
 * Editable credit terms of a card, with snapshot and revert for cancelling edits and date
 * arithmetic for due and discount dates. Setters write into the wrapped terms and raise change
 * notices. TakeSnapShot copies the five values into an array that RevertSnapShot writes back
 * through the setters, so a revert also raises every notice. DueDate and DiscountDate share
 * TermsDate, which reads the payment type and a day count.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UICreditTerms : UIObject<ICreditTerms>
    {
        private object[] _snapShot;

        public UICreditTerms()
        {
        }

        public UICreditTerms(ICreditTerms creditTerms) : base(creditTerms)
        {
        }

        public PaymentTermsType PaymentType
        {
            get { return BusinessObject.PaymentType; }
            set { BusinessObject.PaymentType = value; OnPropertyChanged(nameof(PaymentType)); }
        }

        public int NumberOfDaysForBalanceDue
        {
            get { return BusinessObject.NumberOfDaysForBalanceDue; }
            set { BusinessObject.NumberOfDaysForBalanceDue = value; OnPropertyChanged(nameof(NumberOfDaysForBalanceDue)); }
        }

        public int NumberOfDaysForDiscount
        {
            get { return BusinessObject.NumberOfDaysForDiscount; }
            set { BusinessObject.NumberOfDaysForDiscount = value; OnPropertyChanged(nameof(NumberOfDaysForDiscount)); }
        }

        public decimal DiscountForEarlyPayment
        {
            get { return BusinessObject.DiscountForEarlyPayment; }
            set { BusinessObject.DiscountForEarlyPayment = value; OnPropertyChanged(nameof(DiscountForEarlyPayment)); }
        }

        public decimal ChargeForLatePayment
        {
            get { return BusinessObject.ChargeForLatePayment; }
            set { BusinessObject.ChargeForLatePayment = value; OnPropertyChanged(nameof(ChargeForLatePayment)); }
        }
    
        public void TakeSnapShot()
        {
            _snapShot = new object[] { PaymentType, NumberOfDaysForBalanceDue, NumberOfDaysForDiscount, DiscountForEarlyPayment, ChargeForLatePayment };
        }

        /// <summary>
        /// Must follow TakeSnapShot; values go back in the order they were captured.
        /// </summary>
        public void RevertSnapShot()
        {
            PaymentType = (PaymentTermsType)_snapShot[0];
            NumberOfDaysForBalanceDue = (int)_snapShot[1];
            NumberOfDaysForDiscount = (int)_snapShot[2];
            DiscountForEarlyPayment = (decimal)_snapShot[3];
            ChargeForLatePayment = (decimal)_snapShot[4];
        }

        /// <summary>The day payment in full is due for a transaction of the date.</summary>
        public DateTime DueDate(DateTime date)
        {
            return TermsDate(date, NumberOfDaysForBalanceDue);
        }

        /// <summary>The last day payment earns the early payment discount.</summary>
        public DateTime DiscountDate(DateTime date)
        {
            return TermsDate(date, NumberOfDaysForDiscount);
        }

        /// <summary>
        /// The day count means something different for each payment type. With 15 days and a date
        /// on the 20th: InAGivenNumberOfDays gives 15 days later; OnADayOfTheMonth gives the 15th
        /// of next month, since 15 &lt; 20, while a date on the 10th gives the 15th of this month;
        /// NumberOfDaysAfterEndOfMonth gives the 15th of next month, and 0 days gives the last day
        /// of this month; DayOfMonthAfterEndOfMonth gives the 15th of next month. Any other type
        /// gives the date itself. Time of day is always dropped.
        /// </summary>
        private DateTime TermsDate(DateTime date, int days)
        {
            var monthStart = new DateTime(date.Year, date.Month, 1);
            switch (PaymentType)
            {
                case PaymentTermsType.InAGivenNumberOfDays:
                    return date.Date.AddDays(days);
                case PaymentTermsType.OnADayOfTheMonth:
                    return DayOf(days < date.Day ? monthStart.AddMonths(1) : monthStart, days);
                case PaymentTermsType.NumberOfDaysAfterEndOfMonth:
                    return monthStart.AddMonths(1).AddDays(days - 1);
                case PaymentTermsType.DayOfMonthAfterEndOfMonth:
                    return DayOf(monthStart.AddMonths(1), days);
                default:
                    return date.Date;
            }
        }

        /// <summary>
        /// Clamps the day into the month: 0 becomes the 1st, and 31 in a 30-day month becomes the
        /// 30th.
        /// </summary>
        private static DateTime DayOf(DateTime month, int day)
        {
            return month.AddDays(Math.Min(Math.Max(day, 1), DateTime.DaysInMonth(month.Year, month.Month)) - 1);
        }
    }
}

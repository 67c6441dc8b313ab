/*
 * Recomputes how one paid total spreads across an invoice's payment schedules and recognises the
 * two-line deposit/balance layout. ReallocateFromTotalPaid overwrites each schedule's
 * ReceivedAmount in installment order and then sets every ScheduleStatus from the new amounts
 * through RefreshStatuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
	internal static class PaymentScheduleHelper
	{
		public static void ReallocateFromTotalPaid(IList<IInvoicePaymentSchedule> schedules, decimal totalPaid)
		{
			if (schedules == null || schedules.Count == 0)
			{
				return;
			}
			var ordered = schedules.OrderBy(s => s.InstallmentNumber).ToList();
			// Earlier received amounts are discarded so the allocation depends only on totalPaid.
			foreach (var s in ordered)
			{
				s.ReceivedAmount = 0m;
			}
			var remaining = RoundingUtility.RoundLocalCurrency(totalPaid);
			foreach (var s in ordered)
			{
				if (remaining <= 0m)
				{
					break;
				}
				var capacity = RoundingUtility.RoundLocalCurrency(s.ReceivableAmount - s.ReceivedAmount);
				if (capacity <= 0m)
				{
					continue;
				}
				// Example: receivables 100 and 50 with totalPaid 120 give 100 and 20; a
				// non-positive totalPaid leaves every schedule at 0 and Open.
				var alloc = Math.Min(capacity, remaining);
				s.ReceivedAmount = RoundingUtility.RoundLocalCurrency(s.ReceivedAmount + alloc);
				remaining = RoundingUtility.RoundLocalCurrency(remaining - alloc);
			}
			// Any excess beyond all receivables goes to the highest installment; with 100 and 50
			// and totalPaid 170, the last one receives 70 and is Paid.
			if (remaining > 0m)
			{
				var last = ordered[ordered.Count - 1];
				last.ReceivedAmount = RoundingUtility.RoundLocalCurrency(last.ReceivedAmount + remaining);
			}
			RefreshStatuses(ordered);
		}

		public static bool IsDepositSchedules(IList<IInvoicePaymentSchedule> schedules)
		{
			if (schedules == null || schedules.Count != 2)
			{
				return false;
			}
			var ordered = schedules.OrderBy(s => s.InstallmentNumber).ToList();
			if (ordered.Any(s => s.Type != InvoicePaymentScheduleType.Instalment))
			{
				return false;
			}
			// Both descriptions must match exactly and case-sensitively, in installment order.
			return string.Equals(ordered[0].Description, "Deposit", StringComparison.Ordinal) 
			       && string.Equals(ordered[1].Description, "Balance", StringComparison.Ordinal);
		}

		private static void RefreshStatuses(IList<IInvoicePaymentSchedule> schedules)
		{
			foreach (var s in schedules)
			{
				// Any amount at or above ReceivableAmount, overpayment included, counts as Paid.
				if (s.ReceivedAmount <= 0m)
				{
					s.ScheduleStatus = InvoicePaymentScheduleStatus.Open;
				}
				else if (s.ReceivedAmount < s.ReceivableAmount)
				{
					s.ScheduleStatus = InvoicePaymentScheduleStatus.PartiallyPaid;
				}
				else
				{
					s.ScheduleStatus = InvoicePaymentScheduleStatus.Paid;
				}
			}
		}
	}
}

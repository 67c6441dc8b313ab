/*
 * Holds a pay run's dates, frequency and leave settings, which employees are checked, and each
 * employee's payment template.
 */
using VALNEVIK.Huxley.API.DTO;
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>The pay run in progress: its period, whom it pays, and each employee's pay until it is recorded.</summary>
    public class PayRun : IPayRun
    {
        public int Id { get; set; }
        /// <summary>
        /// True exactly while Id is zero; IsSaved is a separate settable flag.
        /// </summary>
        public bool IsNew => Id == 0;
        public DateTime PaymentDate { get; set; }
        public DateTime PayPeriodStart { get; set; }
        public DateTime PayPeriodEnd { get; set; }
        public Guid Uid { get; set; }
        public EmployeePaymentFrequency PaymentFrequency { get; set; }
        public int? EmployeeId { get; set; }
        public int LeaveInAdvancePeriod { get; set; }
        public int StandardPayPeriod { get; set; }
        public bool IsSaved { get; set; }
        /// <summary>
        /// Both lists start empty, so employees and templates can be added without a null check.
        /// </summary>
        public List<int> CheckedEmployeeIds { get; set; } = new List<int>();
        public List<EmployeePaymentTemplate> Templates { get; set; } = new List<EmployeePaymentTemplate>();
    }
}

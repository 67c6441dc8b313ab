using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    /// <summary>
    /// The session of one employee's pay in the pay run: a line the user changes is kept as set
    /// and the lines that follow from the wages (leave accrued, superannuation, deductions, tax)
    /// are worked out again by the pay run's calculator.
    /// </summary>
    public class PayEmployeeTemplateContext : PayRunContext, IPayEmployeeTemplateContext
    {
        public PayEmployeeTemplateContext(IUIContext session) : base(session)
        {
        }

        /// <summary>An hourly wages line's hours were changed: its amount is the hours at the employee's rate, then the rest of the pay follows.</summary>
        public void RecalculateHours(IPayRun payRun, IPayRunReferenceDataContainer referenceData, IEmployeePaymentTemplate template, IEmployeePaymentTemplateLineBase line)
        {
            var record = Record(template, line);
            if (record is EmployeePayHourlyWagesLine)
            {
                record.Amount = PayCalculator.HourlyAmount(Database.FindById<PayrollCategory>(record.PayrollCategoryId), Details(template), record.Hours);
            }
            Recalculate(payRun, template, record);
        }

        public void RecalculateAmount(IPayRun payRun, IPayRunReferenceDataContainer referenceData, IEmployeePaymentTemplate template, IEmployeePaymentTemplateLineBase line)
        {
            Recalculate(payRun, template, Record(template, line));
        }

        /// <summary>A line added to the pay: it and the rest of the pay are worked out from the wages.</summary>
        public void CalculateHours(IPayRun payRun, IPayRunReferenceDataContainer referenceData, IEmployeePaymentTemplate template, IEmployeePaymentTemplateLineBase line)
        {
            Recalculate(payRun, template, null);
        }

        public void CalculateAmount(IPayRun payRun, IPayRunReferenceDataContainer referenceData, IEmployeePaymentTemplate template, IEmployeePaymentTemplateLineBase line)
        {
            Recalculate(payRun, template, null);
        }

        /// <summary>The journal the pay would post if recorded now from the payroll cheque account.</summary>
        public IJournalTransaction PreviewJournal(PayEmployeeTemplateContainer container)
        {
            var template = container.EmployeePaymentTemplate;
            var payment = new EmployeePaymentEvent
            {
                EmployeeId = template.EmployeeId,
                AccountId = Linked(DefaultAccountSettingType.FlexibleAccountWithNameOption1) ?? Linked(DefaultAccountSettingType.Bank) ?? 0,
                PaymentDate = container.PayRun.PaymentDate,
                PayPeriodStart = container.PayRun.PayPeriodStart,
                PayPeriodEnd = container.PayRun.PayPeriodEnd,
                PaymentMethod = template.PaymentMethod,
                Memo = "Pay; " + Database.FindById<Card>(template.EmployeeId)?.Name,
                Lines = EmployeePayLine.Records(template),
            };
            return new EmployeePaymentEventService(Database).PreviewEvent(payment).FirstOrDefault();
        }

        private void Recalculate(IPayRun payRun, IEmployeePaymentTemplate template, EmployeePayLine kept)
        {
            PayCalculator.Recalculate(Database, Details(template), (PayRun)payRun, EmployeePayLine.Records(template), kept);
        }

        /// <summary>The pay's record of the line, the pay's lines all made records.</summary>
        private static EmployeePayLine Record(IEmployeePaymentTemplate template, IEmployeePaymentTemplateLineBase line)
        {
            var index = template.Lines.IndexOf(line);
            EmployeePayLine.Records(template);
            return (EmployeePayLine)template.Lines[index];
        }

        private EmployeePayrollDetails Details(IEmployeePaymentTemplate template)
        {
            return Database.Table<EmployeePayrollDetails>().First(d => d.EmployeeId == template.EmployeeId);
        }
    }
}

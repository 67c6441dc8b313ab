/*
 * Parameters for printing a customer statement: the record id passed to the base printing
 * parameters, the date range, and three switches for what the statement includes.
 */
using System;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;

namespace VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Statements
{
    /// <summary>A customer's statement to print: its period and what it shows.</summary>
    public class FormStatementParams : FormPrintingParams
    {
        public FormStatementParams(int recordId) : base(recordId)
        {
        }

        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public bool IncludeInvoicesUpToStatementDate { get; set; }
        public bool AddFinanceChargesToAmountDue { get; set; }
        public bool ItemizedPaymentDetailsForEachInvoice { get; set; }
    }
}

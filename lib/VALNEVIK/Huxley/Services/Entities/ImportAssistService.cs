using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.MPS.ImportAssist;
using VALNEVIK.Huxley.API.Enums.MPS.ImportAssist;
using VALNEVIK.Huxley.API.Services.MPS.ImportAssist;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Reads a payment statement: a text file whose first line is the header "lodgement reference,
    /// statement reference,payee number,advice date,deposit date,amount,bank account,BSB,company
    /// name,company address" (all but the first may be left off; dates yyyy-MM-dd) and each
    /// following line one payment "yyyy-MM-dd,invoice or order number,amount,provider,method".
    /// Each payment is matched to the invoice (else the order) of that number and marked by what
    /// it leaves owing there, earlier lines of the statement taken off first. A line that does not
    /// read gives no statement (null).
    /// </summary>
    public class ImportAssistService : IImportAssistService
    {
        private readonly CompanyFileDatabase _database;

        public ImportAssistService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IPaymentStatement ImportAssistStatement(Stream data)
        {
            var reader = new StreamReader(data);
            var header = (reader.ReadLine() ?? "").Split(',').Select(f => f.Trim()).Concat(Enumerable.Repeat("", 10)).ToArray();
            DateTime adviceDate, depositDate;
            decimal deposit = 0;
            if (!Date(header[3], out adviceDate) || !Date(header[4], out depositDate)
                || (header[5].Length > 0 && !decimal.TryParse(header[5], NumberStyles.Number, CultureInfo.InvariantCulture, out deposit)))
            {
                return null;
            }
            var statement = new PaymentStatement
            {
                FileName = (data as FileStream)?.Name, LodgementReference = header[0], StatementReference = header[1], PayeeNumber = header[2],
                AdviceDate = adviceDate, DepositDate = depositDate, TransactionAmount = deposit,
                BankAccount = header[6], BSB = header[7], CompanyName = header[8], CompanyAddress = header[9]
            };
            var names = _database.Table<Card>().ToDictionary(c => c.Id, c => c.Name);
            var owing = new Dictionary<Sale, decimal>();
            string text;
            while ((text = reader.ReadLine()) != null)
            {
                if (text.Trim().Length == 0)
                {
                    continue;
                }
                var fields = text.Split(',').Select(f => f.Trim()).ToArray();
                DateTime date;
                decimal amount;
                if (fields.Length != 5 || fields[0].Length == 0 || !Date(fields[0], out date)
                    || !decimal.TryParse(fields[2], NumberStyles.Number, CultureInfo.InvariantCulture, out amount) || amount <= 0)
                {
                    return null;
                }
                var line = new PaymentStatementLine { PaymentAdjustmentDate = date, InvoiceNumber = fields[1], Amount = amount, ProviderType = fields[3], PaymentMethod = fields[4] };
                Sale sale = _database.Table<SaleEvent>().FirstOrDefault(s => s.InvoiceNumber == line.InvoiceNumber);
                line.SalesType = SaleRegisterType.SaleInvoice;
                if (sale == null)
                {
                    sale = _database.Table<SaleOrder>().FirstOrDefault(s => s.InvoiceNumber == line.InvoiceNumber);
                    line.SalesType = SaleRegisterType.SaleOrder;
                }
                if (sale != null)
                {
                    line.RecordId = sale.Id;
                    line.CardId = sale.CardId;
                    line.CategoryId = sale.CategoryId;
                    line.CustomerName = sale.CardId.HasValue && names.ContainsKey(sale.CardId.Value) ? names[sale.CardId.Value] : null;
                    var due = owing.ContainsKey(sale) ? owing[sale] : sale.BalanceDue;
                    line.PaymentStatus = amount > due ? PaymentResultType.Manual : amount == due ? PaymentResultType.Paid : PaymentResultType.Valid;
                    if (line.PaymentStatus != PaymentResultType.Manual)
                    {
                        owing[sale] = due - amount;
                    }
                }
                statement.Lines.Add(line);
            }
            return statement;
        }

        /// <summary>A date left off is today.</summary>
        private static bool Date(string text, out DateTime date)
        {
            date = DateTime.Today;
            return text.Length == 0 || DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }
    }
}

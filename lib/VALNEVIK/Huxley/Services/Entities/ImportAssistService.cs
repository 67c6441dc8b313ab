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
    /// Reads a payment statement: a text file whose first line is the lodgement reference and each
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
            var statement = new PaymentStatement { FileName = (data as FileStream)?.Name, LodgementReference = reader.ReadLine() };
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
                if (fields.Length != 5 || !DateTime.TryParseExact(fields[0], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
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
    }
}

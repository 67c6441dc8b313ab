/*
 * Exercises the payment-statement import workflow end to end against a temporary company file.
 * Setup seeds linked accounts, a customer, an invoice and a sale order. Each test then writes a
 * CSV statement into the file's folder and reads it through the import-assist service or a screen
 * controller. It posts the matched payments, reopens the file so the assertions read only what was
 * saved, and checks balances, payment records, the processed-file log and the PDF report.
 */
using System;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.MPS.ImportAssist;
using VALNEVIK.Huxley.API.Enums.MPS.ImportAssist;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.MPS.ImportAssist;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.MPS.ImportAssist;
using VALNEVIK.Huxley.UI.Model.Facades.MPS.ImportAssist;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class ImportAssistTests
    {
        /// <summary>
        /// Receivables, Income, Undeposited and Deposits are account ids, while Customer is a card
        /// id. Customer shares the value 1 with Receivables only because the two live in different
        /// tables.
        /// </summary>
        private const int Receivables = 1, Income = 2, Undeposited = 3, Deposits = 4, Customer = 1;

        /// <summary>Receivables, income, undeposited funds and customer deposits accounts, linked; a customer with invoice INV1 of 100 and order ORD1 of 200.</summary>
        private static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            // The alert is replaced before anything is posted, so any message box raised by the
            // screens below goes through SaleEntryTests.FailingAlert.
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Receivables, AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors" });
            database.Table<Account>().Add(new Account { Id = Income, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
            database.Table<Account>().Add(new Account { Id = Undeposited, AccountType = AccountType.Asset, AccountNumber = "1210", Name = "Undeposited Funds" });
            database.Table<Account>().Add(new Account { Id = Deposits, AccountType = AccountType.Liability, AccountNumber = "2400", Name = "Customer Deposits" });
            // These three defaults link the undeposited funds, receivables and customer deposit
            // roles to the seeded accounts. The later balance checks on Undeposited and
            // Receivables depend on these links.
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.UndepositedFunds, AccountId = Undeposited });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = Receivables });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.CollectedDeposits, AccountId = Deposits });
            database.Table<Card>().Add(new Card { Id = Customer, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
            database.Table<PaymentMethod>().Add(new PaymentMethod { Id = 1, Description = "VALNEVIK Pay Services" });
            // The rows must be saved before the services below run, because the invoice and order
            // reference the account and card ids by number.
            database.Save();
            var session = file.Context();
            // The invoice and the order are created and inserted through their services, not added
            // as raw rows. This gives them a balance due and amount paid that later payments can
            // reduce.
            var sale = (SaleEvent)session.CreateService<ISaleEventService>().GetNewItem();
            sale.CardId = Customer;
            sale.InvoiceNumber = "INV1";
            sale.Lines.Add(new SaleLine { Description = "Catering", Amount = 100m, AccountId = Income });
            session.CreateService<ISaleEventService>().InsertItem(sale);
            var order = (SaleOrder)session.CreateService<ISaleOrderService>().GetNewItem();
            order.CardId = Customer;
            order.InvoiceNumber = "ORD1";
            order.Lines.Add(new SaleLine { Description = "Banquet", Amount = 200m, AccountId = Income });
            session.CreateService<ISaleOrderService>().InsertItem(order);
            return database;
        }

        /// <summary>
        /// The first line is the statement header and each later line is one payment: date, invoice
        /// or order number, amount, method and card type. The file is always written as
        /// statement.csv in the company file's folder.
        /// </summary>
        private static string StatementFile(OpenCompanyFile file, params string[] lines)
        {
            var path = Path.Combine(file.Folder, "statement.csv");
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// The stream is disposed as soon as the service returns, so the returned statement must
        /// not depend on the file staying open.
        /// </summary>
        private static IPaymentStatement Read(OpenCompanyFile file, string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return file.Context().CreateService<IImportAssistService>().ImportAssistStatement(stream);
            }
        }

        [Fact]
        public void Results_records_the_matched_payments_against_the_invoice_and_order_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                // INV1 owes 100, so the 40 and 60 lines settle it and the later 5 line finds it
                // already settled. ORD1 gets 50 of its 200, and the NOPE line matches no sale.
                var path = StatementFile(file, "LODGE 77", "2026-12-01,INV1,40.00,Card,Visa", "2026-12-02,INV1,60.00,Card,Visa",
                    "2026-12-02,ORD1,50.00,Card,Amex", "2026-12-03,NOPE,10.00,Card,Visa", "2026-12-03,INV1,5.00,Card,Visa");
                var statement = new UIPaymentStatement(Read(file, path));

                // The controller receives the path and the already-read statement in that order as
                // its entity arguments, and keeps the same statement instance.
                var results = file.Open<ImportAssistResultsController>(UIViewType.ImportAssistResults, new EntityInfo(new object[] { path, statement }));
                Assert.Same(statement, results.PaymentStatement);
                results.ValidatePaymentFile(results.PaymentStatement);
                // The five statement lines fall into these four counts, which add up to the five
                // lines.
                Assert.Equal(new[] { 2, 1, 1, 1 }, new[] { results.InvoiceOpenCount, results.InvoiceClosedCount, results.InvoiceManualCount, results.InvoiceUnknownCount });
                results.ProcessImportPaymentFile(results.PaymentStatement);

                // Reopening drops everything held in memory, so the checks below see only what the
                // processing step saved.
                file.Reopen();

                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                Assert.Equal(0m, database.Table<SaleEvent>().Single().BalanceDue);
                Assert.Equal(50m, database.Table<SaleOrder>().Single().AmountPaid);
                // 40 + 60 + 50 = 150 reaches undeposited funds. Receivables ends at 0 because the
                // invoice's 100 is fully paid. The NOPE line and the 5 line post nothing.
                Assert.Equal(150m, database.Table<Account>().Single(a => a.Id == Undeposited).CurrentBalance);
                Assert.Equal(0m, database.Table<Account>().Single(a => a.Id == Receivables).CurrentBalance);
                var payments = file.Context().CreateService<IReceivePaymentEventService>().GetAllItems().ToList();
                Assert.Equal(new[] { 40m, 60m, 50m }, payments.Select(p => p.Amount.Value).ToArray());
                // Every payment takes the statement's header line as its memo. The third payment,
                // from the ORD1 line, keeps its method and card type as banking notes and its own
                // line's date.
                Assert.All(payments, p => Assert.Equal("LODGE 77", p.Memo));
                Assert.Equal("Card Amex", payments[2].PaymentBankingDetails.Notes);
                Assert.Equal(new DateTime(2026, 12, 2), payments[2].DateOccurred);
            }
        }

        [Fact]
        public void Settings_reads_the_statement_with_each_line_matched_and_shows_what_the_invoice_still_owes_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                // INV1 gets 30 of its 100. ORD1 gets 250, more than its 200, which the next
                // assertion expects to be marked Manual instead of Valid.
                var path = StatementFile(file, "LODGE 78", "2026-12-01,INV1,30.00,Card,Visa", "2026-12-01,ORD1,250.00,Card,Visa");

                // The arguments are a flag and the statement path, and the flag is expected to
                // come back as OpenImportAssistApplication.
                var settings = file.Open<ImportAssistSettingsController>(UIViewType.ImportAssistSettings, new EntityInfo(new object[] { true, path }));
                Assert.True(settings.OpenImportAssistApplication);
                var statement = settings.ProcessPaymentFile(settings.FileName);
                Assert.Equal(new[] { PaymentResultType.Valid, PaymentResultType.Manual }, statement.PayStatementLineSummary.Select(l => l.PaymentStatus).ToArray());
                file.Open<ImportAssistResultsController>(UIViewType.ImportAssistResults, new EntityInfo(new object[] { path, statement })).ProcessImportPaymentFile(statement);

                file.Reopen();

                settings = file.Open<ImportAssistSettingsController>(UIViewType.ImportAssistSettings);
                var summary = settings.GenerateUISaleSummaryObject(settings.GetInvoiceSummary("INV1")).Single();
                Assert.Equal("Harbour Cafe", summary.CustomerName);
                // 100 - 30 = 70 is still owed on the invoice. The order still owes its full 200
                // because the Manual line posted nothing.
                Assert.Equal(70m, summary.BalanceDue);
                Assert.Equal(200m, settings.GetInvoiceSummary("ORD1").Single().BalanceDue);
            }
        }

        [Fact]
        public void A_statement_that_does_not_read_gives_none_and_the_log_lists_each_processed_file()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var settings = file.Open<ImportAssistSettingsController>(UIViewType.ImportAssistSettings);
                // An amount that does not parse as a number and a file that does not exist both
                // make ProcessPaymentFile return null rather than throw.
                Assert.Null(settings.ProcessPaymentFile(StatementFile(file, "LODGE 79", "2026-12-01,INV1,thirty,Card,Visa")));
                Assert.Null(settings.ProcessPaymentFile(Path.Combine(file.Folder, "missing.csv")));

                var log = Path.Combine(file.Folder, "ialog.xml");
                // The log holds one File element per processed statement. The reader returns one
                // entry per element, in file order.
                File.WriteAllText(log, "<ProcessedFileList><File><Filename>a.csv</Filename><ProcessedDate>12/01/2026</ProcessedDate></File><File><Filename>b.csv</Filename><ProcessedDate>12/02/2026</ProcessedDate></File></ProcessedFileList>");
                Assert.Equal(new[] { "a.csv", "b.csv" }, settings.PaymentXmlLogReader(log).Select(l => l.Filename).ToArray());
                // A missing log file, unlike a missing statement, raises HuxleyServiceException.
                Assert.Throws<HuxleyServiceException>(() => settings.PaymentXmlLogReader(Path.Combine(file.Folder, "none.xml")));
            }
        }

        [Fact]
        public void File_select_logs_the_processed_statement_and_writes_its_payment_report()
        {
            // The log and report folder sits next to the controller's assembly, not in the company
            // file folder. It is deleted before the test so the log starts empty, and deleted
            // again at the end.
            var folder = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ImportAssistFileSelectController).Assembly.CodeBase).LocalPath), "ImportAssist");
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                // This header line carries more fields than a bare memo. The report name below is
                // built from its first date and its P42 field.
                var path = StatementFile(file, "LODGE 80,ST9,P42,2026-12-05,2026-12-06,100.00,123456,062-000,Harbour Pay,1 Quay St",
                    "2026-12-01,INV1,40.00,Card,Visa", "2026-12-01,INV1,60.00,Card,Visa", "2026-12-01,NOPE,9.00,Card,Visa");

                // The arguments are a flag and the statement path, which the controller exposes as
                // SelectedPaymentFilePath.
                var select = file.Open<ImportAssistFileSelectController>(UIViewType.ImportAssistFileSelect, new EntityInfo(new object[] { true, path }));
                select.InvoicePaymentStatement = select.ProcessPaymentFile(select.SelectedPaymentFilePath);
                file.Open<ImportAssistResultsController>(UIViewType.ImportAssistResults, new EntityInfo(new object[] { path, select.InvoicePaymentStatement }))
                    .ProcessImportPaymentFile(select.InvoicePaymentStatement);
                // Each call appends one entry for the current statement, so two calls give two
                // entries for the same file name. Each entry counts 2 payments received: the two
                // INV1 lines, with the NOPE line not counted.
                select.CreatePaymentLogXml();
                select.CreatePaymentLogXml();
                var log = select.PaymentXmlLogReader(select.PaymentLogFileName);
                Assert.Equal(new[] { "statement.csv", "statement.csv" }, log.Select(l => l.Filename).ToArray());
                Assert.All(log, l => Assert.Equal(2, l.NumberofPaymentsReceived));

                select.CreatePaymentReport();
                Assert.Equal(Path.Combine(folder, "Reports", "Report_2026_12_05_P42.pdf"), select.PdfFilePath);
                var report = File.ReadAllText(select.PdfFilePath);
                Assert.StartsWith("%PDF", report);
                // The 60 and 40 lines are counted in different report groups, one processed
                // cleanly and one with warnings.
                Assert.Contains("Processed: 1, total 60.00", report);
                Assert.Contains("Processed with warnings: 1, total 40.00", report);
                Assert.Contains("INV1  Harbour Cafe", report);
                select.GetAccountIdentifier();
                // The identifier is built from the undeposited funds account number 1210, prefixed
                // with 1- and padded with leading spaces.
                Assert.Equal("     1-1210", select.AccountIdentifier);

                file.Reopen();

                // The two INV1 lines total 100, which clears the invoice in the saved file.
                Assert.Equal(0m, ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<SaleEvent>().Single().BalanceDue);
            }
            Directory.Delete(folder, true);
        }
    }
}

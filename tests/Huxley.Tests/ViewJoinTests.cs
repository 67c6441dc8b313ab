using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.CreditTerms;
using VALNEVIK.Huxley.UI.Controllers.RecordJournal;
using VALNEVIK.Huxley.UI.Controllers.RecurringTransactions;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>Screens that open on what another screen holds, through that screen's buttons.</summary>
    [Collection("Company file")]
    public class ViewJoinTests
    {
        private static GenericView View(OpenCompanyFile file, UIViewType viewType)
        {
            return (GenericView)file.Presenter.GetOpenFormOfType(viewType);
        }

        private static void Press(GenericView view, string text)
        {
            Buttons(view).Single(b => b.Text == text).PerformClick();
        }

        private static IEnumerable<Button> Buttons(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => c is Button b ? new[] { b } : Buttons(c));
        }

        private static IList Rows(GenericView view)
        {
            return (IList)view.Controls.OfType<DataGridView>().Single().DataSource;
        }

        private static void WaitFor(Func<bool> done)
        {
            for (var i = 0; i < 500 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void The_print_invoices_screen_lists_the_sale_kind_chosen_on_its_advanced_filters()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                database.Table<SaleEvent>().Add(new SaleEvent { Id = 1, CardId = 1, InvoiceNumber = "00000001", DateOccurred = DateTime.Today, TotalAmount = 110m });
                database.Table<SaleQuote>().Add(new SaleQuote { Id = 1, CardId = 1, InvoiceNumber = "00000002", DateOccurred = DateTime.Today, TotalAmount = 40m });
                database.Save();
                file.Presenter.ShowUIView(UIViewType.PrintInvoicesPrinting, EntityInfo.Empty);
                var print = View(file, UIViewType.PrintInvoicesPrinting);
                WaitFor(() => Rows(print).Count > 0);
                Assert.Equal("00000001", Rows(print).Cast<UIPrintInvoicesSummary>().Single().InvoiceNumber);

                Press(print, "Advanced Filters");
                var filters = View(file, UIViewType.PrintInvoicesAdvancedFilters);
                var filter = (UIPrintInvoicesFilter)filters.DataRecord;
                Assert.Same(((PrintInvoicesPrintingController)print.Controller).PrintStatementsFilter, filter);
                filter.SalesTypesDetailed = SalesTypesDetailed.Quote;
                Press(filters, "Record");

                Assert.Null(file.Presenter.GetOpenFormOfType(UIViewType.PrintInvoicesAdvancedFilters));
                WaitFor(() => Rows(print).Cast<UIPrintInvoicesSummary>().Any(r => r.InvoiceNumber == "00000002"));
                var quote = Rows(print).Cast<UIPrintInvoicesSummary>().Single();
                Assert.Equal("00000002", quote.InvoiceNumber);
                Assert.Equal(40m, quote.Amount);
            }
        }

        [Fact]
        public void The_credit_terms_changed_from_a_sale_screen_set_the_sale_due_date()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var invoice = file.Open<EnterSalesInvoiceController>(UIViewType.SaleInvoiceView, new EntityInfo(EditMode.New));
                WaitFor(() => invoice.GetDataRecord() != null);
                invoice.DataRecord.DateOccurred = new DateTime(2026, 12, 1);

                Press(View(file, UIViewType.SaleInvoiceView), "Terms");
                var terms = ((CreditTermsController)View(file, UIViewType.CreditTerms).Controller).CreditTerms.CreditTerms;
                terms.PaymentType = PaymentTermsType.InAGivenNumberOfDays;
                terms.NumberOfDaysForBalanceDue = 30;

                Assert.Equal(new DateTime(2026, 12, 31), invoice.DataRecord.DueDate);
            }
        }

        [Fact]
        public void A_journal_saved_as_recurring_from_its_screen_is_listed_and_copied_from_the_recurring_list()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
                database.Table<Account>().Add(new Account { Id = 2, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Rent" });
                database.Save();
                var journal = file.Open<RecordJournalController>(UIViewType.RecordJournal, new EntityInfo(EditMode.New));
                journal.DataRecord.Memo = "Office rent";
                foreach (var (account, credit) in new[] { (2, false), (1, true) })
                {
                    var line = (UIGeneralAccountingEventLine)journal.DataRecord.Lines.AddNew();
                    line.AccountId = account;
                    line.Amount = 250m;
                    line.IsCredit = credit;
                }

                Press(View(file, UIViewType.RecordJournal), "Save as Recurring");
                var schedule = View(file, UIViewType.RecurringTransactionScheduleGeneralAccountingEvent);
                ((UIRecurringTransactionScheduleGeneralAccountingEvent)schedule.DataRecord).Name = "Office rent";
                Press(schedule, "Record");

                file.Presenter.ShowUIView(UIViewType.RecurringTransactions, EntityInfo.Empty);
                var list = View(file, UIViewType.RecurringTransactions);
                WaitFor(() => Rows(list).Count == 1);
                Assert.Equal("Office rent", Rows(list).Cast<UIRecurringTransactions>().Single().Name);

                Press(list, "Create Copy");
                var copy = View(file, UIViewType.CreateCopyGeneralAccounting);
                Press(copy, "Record");
                WaitFor(() => Rows(list).Count == 2);
                Assert.Equal(new[] { "Office rent", "Office rent copy" }, Rows(list).Cast<UIRecurringTransactions>().Select(r => r.Name).OrderBy(n => n));
                Assert.Equal(2, database.Table<GeneralJournalTemplate>().Count(t => t.Lines.Sum(l => l.Amount) == 500m));
            }
        }
    }
}

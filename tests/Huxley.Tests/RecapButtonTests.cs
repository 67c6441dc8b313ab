/*
 * Checks that a screen's Recap button shows the journal the screen would record, without posting
 * it. Each test seeds a small ledger through Setup and fills a Spend Money or sale invoice record
 * in code through its controller. PressRecap then clicks Recap, reads the recap window's grid and
 * asserts that its debits and credits balance, before the test checks each account's side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.CashTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class RecapButtonTests
    {
        /// <summary>
        /// Ids the test assigns; Customer shares the value 1 with Bank because cards and accounts
        /// are different tables.
        /// </summary>
        private const int Bank = 1, Expense = 2, Income = 3, Receivables = 4, Customer = 1;

        /// <summary>
        /// Adds bank, expense, income and receivables accounts, links the receivables and bank
        /// defaults and adds one customer card, then saves, all before any screen opens.
        /// </summary>
        private static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            file.Window.Show();
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<Account>().Add(new Account { Id = Expense, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Rent" });
            database.Table<Account>().Add(new Account { Id = Income, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
            database.Table<Account>().Add(new Account { Id = Receivables, AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors" });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = Receivables });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.BankAccount, AccountId = Bank });
            database.Table<Card>().Add(new Card { Id = Customer, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
            database.Save();
            return database;
        }

        /// <summary>
        /// Wraps the stored account with that id in the UI account type the records' account fields
        /// take.
        /// </summary>
        private static UIAccount AccountOf(OpenCompanyFile file, int accountId)
        {
            return new UIAccount(((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>().Single(a => a.Id == accountId));
        }

        /// <summary>Presses the screen's Recap button and answers the journal lines its recap window lists.</summary>
        private static List<UIJournalTransactionFlat> PressRecap(OpenCompanyFile file, UIViewType screen, UIViewType recap)
        {
            var view = (GenericView)file.Presenter.GetOpenFormOfType(screen);
            Buttons(view).Single(b => b.Text == "Recap").PerformClick();
            var recapView = (GenericView)file.Presenter.GetOpenFormOfType(recap);
            // The recap's only grid is bound to its journal lines; its DataSource is read as a
            // plain enumerable and cast to the flat journal type.
            var lines = ((System.Collections.IEnumerable)recapView.Controls.OfType<DataGridView>().Single().DataSource).Cast<UIJournalTransactionFlat>().ToList();
            // Every recap must balance, e.g. 80 credited to the bank against 80 debited to rent.
            Assert.Equal(lines.Sum(l => l.Debit), lines.Sum(l => l.Credit));
            return lines;
        }

        /// <summary>
        /// Walks the control tree depth first, yielding each Button it meets and searching the
        /// children of every other control; a button's own children are not searched.
        /// </summary>
        private static IEnumerable<Button> Buttons(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => c is Button b ? new[] { b } : Buttons(c));
        }

        [Fact]
        public void The_spend_money_screen_recap_button_opens_the_journal_it_would_post()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                var spend = file.Open<SpendMoneyController>(UIViewType.SpendMoney, new EntityInfo(EditMode.New));
                spend.DataRecord.Account = AccountOf(file, Bank);
                spend.DataRecord.PaidAmount = 80m;
                var line = new UICashPaymentEventLine(new CashPaymentLine());
                // The line is attached to the record and added to its Lines before its account and
                // amount are set.
                line.InjectParentUIEvent(spend.DataRecord);
                spend.DataRecord.Lines.Add(line);
                line.Account = AccountOf(file, Expense);
                line.Amount = 80m;

                var lines = PressRecap(file, UIViewType.SpendMoney, UIViewType.SpendMoneyRecap);
                Assert.Equal(80m, lines.Single(l => l.AccountId == Bank).Credit);
                Assert.Equal(80m, lines.Single(l => l.AccountId == Expense).Debit);
                // Pressing Recap stores nothing: no cash payment exists afterwards.
                Assert.Empty(database.Table<CashPayment>());
            }
        }

        [Fact]
        public void A_sale_invoice_recap_shows_the_payment_taken_today_beside_the_sale()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var invoice = file.Open<EnterSalesInvoiceController>(UIViewType.SaleInvoiceView, new EntityInfo(EditMode.New));
                // Polls up to 500 times, 10 ms apart with messages pumped (about five seconds),
                // until the controller has its data record.
                for (var i = 0; i < 500 && invoice.GetDataRecord() == null; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                invoice.Context.TryGetLookupObject(Customer, out ICardLookup card);
                invoice.DataRecord.Card = new UICardLookup(card);
                // The card's defaults are applied after the card is set and before the line is
                // added.
                invoice.SetDefaultValuesForCard();
                var line = (UISaleEventLine)invoice.AddNewLine(EnterSalesLineTypes.Normal);
                line.Account = AccountOf(file, Income);
                line.Amount = 200m;
                invoice.DataRecord.IsBankAccount = true;
                invoice.DataRecord.PaidToday = 50m;

                var lines = PressRecap(file, UIViewType.SaleInvoiceView, UIViewType.SaleEventRecap);
                Assert.Equal(200m, lines.Single(l => l.AccountId == Income).Credit);
                // Receivables holds two lines in this order: the 200 for the sale and the 50 for
                // the payment taken today; adding debit and credit gives each line's amount
                // whichever side it sits on.
                Assert.Equal(new[] { 200m, 50m }, lines.Where(l => l.AccountId == Receivables).Select(l => l.Debit + l.Credit));
                Assert.Equal(50m, lines.Single(l => l.AccountId == Bank).Debit);
            }
        }
    }
}

/*
 * Tests lookup controllers and a few session helpers directly, without screens or a shown window.
 * Setup seeds a small company file: two customers with one hidden, a supplier, a visible and a
 * hidden bank account, and a header job with a visible and a hidden child. Lookup builds any
 * lookup controller and initializes it with a context made for its type. The tests read DataList,
 * GetActiveList and GetLookupById under different filters, add records through easy add and check
 * them after a reopen, read ageing captions under several preference settings, and check e-mails
 * written to the outbox and feature checks on a local file.
 */
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using System;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.Controllers.Cards;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>
    /// Sharing the Company file collection makes xUnit run these tests one at a time with the other
    /// classes in it, never in parallel.
    /// </summary>
    [Collection("Company file")]
    public class LookupsAndHelpersTests
    {
        private static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", CompanyName = "Harbour Cafe", Name = "Harbour Cafe", IsVisible = true });
            database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Customer, CardID = "C2", CompanyName = "Old Mill", Name = "Old Mill", IsVisible = false });
            database.Table<Card>().Add(new Card { Id = 3, Type = CardType.Supplier, CardID = "S1", CompanyName = "Dockside Supplies", Name = "Dockside Supplies", IsVisible = true });
            database.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<Account>().Add(new Account { Id = 2, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1120", Name = "Old Savings", IsVisible = false });
            // Job 100 is a header; 110 and 120 are its children, with 120 hidden.
            database.Table<Job>().Add(new Job { Id = 1, Identifier = "100", Name = "Fit-out", IsHeader = true, IsVisible = true });
            database.Table<Job>().Add(new Job { Id = 2, Identifier = "110", Name = "Kitchen", ParentJobId = 1, IsVisible = true });
            database.Table<Job>().Add(new Job { Id = 3, Identifier = "120", Name = "Closed job", ParentJobId = 1, IsVisible = false });
            // Saved before returning so lookups built afterwards read these rows.
            database.Save();
            return database;
        }

        private static T Lookup<T>(OpenCompanyFile file) where T : class, IController, new()
        {
            var controller = new T();
            // The context is made for the controller's own type, the same way for every lookup
            // built here.
            controller.InitializeController(UIContextFactory.ForController(file.Context(), typeof(T)), EntityInfo.Empty);
            return controller;
        }

        [Fact]
        public void A_lookup_lists_only_the_records_its_filter_asks_for()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var cards = Lookup<CardLookupController>(file);
                cards.SetFilterType(new CardLookupFilter { CardType = CardSearchType.Customers, CardLookUpType = CardLookupSearchType.Accounts });
                // The customer filter leaves out the supplier; the hidden Old Mill is still listed
                // until IsActiveOnly is set.
                Assert.Equal(new[] { "Harbour Cafe", "Old Mill" }, cards.DataList.Select(c => c.BusinessObject.CompanyName));
                cards.SetFilterType(new CardLookupFilter { CardType = CardSearchType.Customers, CardLookUpType = CardLookupSearchType.Accounts, IsActiveOnly = true });
                Assert.Equal(new[] { "Harbour Cafe" }, cards.DataList.Select(c => c.BusinessObject.CompanyName));

                var jobs = Lookup<JobLookupController>(file);
                jobs.JobType = JobType.NonHeader;
                // NonHeader drops header job 100; the hidden 120 stays until ShowActiveJobs drops
                // it.
                Assert.Equal(new[] { "110", "120" }, jobs.DataList.Select(j => j.BusinessObject.Identifier));
                jobs.ShowActiveJobs = true;
                Assert.Equal(new[] { "110" }, jobs.DataList.Select(j => j.BusinessObject.Identifier));
            }
        }

        [Fact]
        public void Inactive_records_are_left_out_of_the_active_list_and_a_missing_record_is_not_found()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var accounts = Lookup<AccountLookupController>(file);
                Assert.Equal("Cheque Account", accounts.GetLookupById(1).Name);
                // An unknown id gives null rather than an exception.
                Assert.Null(accounts.GetLookupById(99));

                var jobs = Lookup<JobLookupController>(file);
                // DataList holds all three jobs, hidden one included; the active list below drops
                // only hidden 120 and keeps header 100.
                Assert.Equal(3, jobs.DataList.Count);
                Assert.Equal(new[] { "100", "110" }, jobs.GetActiveList().Cast<VALNEVIK.Huxley.UI.Model.Facades.Jobs.UIJobLookup>().Select(j => j.BusinessObject.Identifier));

                var cards = Lookup<CardLookupController>(file);
                cards.SetFilterType(new CardLookupFilter { CardType = CardSearchType.Customers, CardLookUpType = CardLookupSearchType.Accounts });
                Assert.Equal(2, cards.DataList.Count);
                Assert.Single(cards.GetActiveList());
                Assert.Null(cards.GetLookupById(99));
            }
        }

        [Fact]
        public void Easy_add_from_a_lookup_needs_a_name_and_refuses_one_already_used()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var accounts = Lookup<AccountLookupController>(file);
                // Worked: the text before the space, 1-23, yields number 2300, the rest becomes
                // the name Petty Cash, and the reopened file holds it as an asset account.
                var pettyCash = accounts.PerformEasyAdd("1-23 Petty Cash");
                Assert.Equal("Petty Cash", pettyCash.AccountName);
                Assert.Equal("2300", pettyCash.AccountNumber);
                // Refused because number 2300 is now taken, even under another name.
                Assert.Throws<HuxleyUIValidationException>(() => accounts.PerformEasyAdd("1-2300 Float"));

                var shipping = Lookup<ShippingMethodLookupController>(file);
                Assert.NotNull(shipping.PerformEasyAdd("Courier"));
                Assert.Throws<HuxleyUIValidationException>(() => shipping.PerformEasyAdd("Courier"));
                // A name of only a space is refused as well.
                Assert.Throws<HuxleyUIValidationException>(() => shipping.PerformEasyAdd(" "));

                // Each method group binds to one controller when the array is built, so the second
                // call of each goes to the controller that made the first add.
                var adds = new Func<string, object>[]
                {
                    Lookup<JobLookupController>(file).PerformEasyAdd, Lookup<CategoryLookupController>(file).PerformEasyAdd,
                    Lookup<LocationLookupController>(file).PerformEasyAdd, Lookup<ReferralSourceLookupController>(file).PerformEasyAdd,
                    Lookup<CommentLookupController>(file).PerformEasyAdd, Lookup<EmploymentClassificationLookupController>(file).PerformEasyAdd,
                };
                foreach (var add in adds)
                {
                    Assert.NotNull(add("NEW1"));
                    Assert.Throws<HuxleyUIValidationException>(() => add("NEW1"));
                }

                // After the reopen the adds must be in the stored file; the shipping table holding
                // only Courier shows the refused adds stored nothing.
                file.Reopen();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                Assert.Single(database.Table<Account>(), a => a.Name == "Petty Cash" && a.AccountType == AccountType.Asset);
                Assert.Single(database.Table<Job>(), j => j.Identifier == "NEW1");
                Assert.Equal(new[] { "Courier" }, database.Table<ShippingMethod>().Select(s => s.Description));
            }
        }

        [Fact]
        public void Ageing_periods_are_captioned_by_days_with_each_period_starting_the_day_after_the_last()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                // Preferences are changed on the session's settings, and the captions below change
                // with them even after the controller exists.
                var preferences = ((UIContext)file.Context()).Settings;
                preferences.UseDailyAgeing = true;
                preferences.DaysInFirstAgePeriod = 30;
                preferences.DaysInSecondAgePeriod = 60;
                preferences.DaysInThirdAgePeriod = 90;
                using (var aged = new AgedReceivableAnalysisController())
                {
                    aged.InitializeController(UIContextFactory.ForController(file.Context(), aged.GetType()), new EntityInfo(null, 1));
                    // Worked: with periods of 30, 60 and 90 days each caption starts a day after
                    // the last ends, giving 0-30, 31-60, 61-90, then 90+ for anything older.
                    Assert.Equal(new[] { "0-30", "31-60", "61-90", "90+" }, new[] { aged.Period1Caption, aged.Period2Caption, aged.Period3Caption, aged.Period4Caption });
                    aged.SelectedAgeingMethod = (int)ReceivablesAgingMethod.UsingInvoiceTerms;
                    // Ageing by invoice terms makes the first period Current and shifts the ranges
                    // to 1-30 and 31-60, then 60+.
                    Assert.Equal(new[] { "Current", "1-30", "31-60", "60+" }, new[] { aged.Period1Caption, aged.Period2Caption, aged.Period3Caption, aged.Period4Caption });
                    preferences.UseDailyAgeing = false;
                    preferences.IdentifyAgeByMonthNumber = PreferencesIdentifyMonthlyAgeingPeriodsBy.MonthNumber;
                    // Monthly ageing identified by month number gives Current, 1 Month, 2 Months
                    // and 2+ Months.
                    Assert.Equal(new[] { "Current", "1 Month", "2 Months", "2+ Months" }, new[] { aged.Period1Caption, aged.Period2Caption, aged.Period3Caption, aged.Period4Caption });
                }
            }
        }

        [Fact]
        public void An_e_mail_for_each_form_type_is_written_to_the_outbox_beside_the_company_file_and_one_without_an_address_is_not()
        {
            using (var file = new OpenCompanyFile())
            {
                // E-mails are written as .eml files into the Company Outbox folder beside the
                // file.
                var outbox = Path.Combine(file.Folder, "Company Outbox");
                var helper = new NotificationHelper(file.Context());
                var kinds = new[] { EmailResourceType.Invoice, EmailResourceType.Quote, EmailResourceType.PurchaseOrder, EmailResourceType.Statement, EmailResourceType.Payslip, EmailResourceType.Remittance_Advice };
                foreach (var kind in kinds)
                {
                    // Each send must return true; the subject is the kind and number, so the
                    // invoice's reads Invoice 42.
                    Assert.True(helper.SendMessageWithoutForm("accounts@harbour.example", kind + " 42", "Please find it attached.", kind, "42", null));
                }

                var messages = Directory.GetFiles(outbox, "*.eml").Select(File.ReadAllText).ToList();
                Assert.Equal(kinds.Length, messages.Count);
                Assert.All(messages, m => Assert.Contains("accounts@harbour.example", m));
                Assert.Contains(messages, m => m.Contains("Subject: Invoice 42"));

                // An empty To address is refused: false is returned and the outbox still holds one
                // .eml per kind sent above.
                Assert.False(helper.SendMessageWithForm(new MessageWithFormParameters { To = "", Subject = "Invoice 43", ResourceType = EmailResourceType.Invoice }));
                Assert.Equal(kinds.Length, Directory.GetFiles(outbox, "*.eml").Length);
            }
        }

        [Fact]
        public void Payments_are_not_identified_and_surcharges_not_removed_for_a_local_file_without_those_features()
        {
            using (var file = new OpenCompanyFile())
            {
                var session = file.Context();
                // A plain local file has neither feature, so payments are not identified.
                Assert.False(new PaymentIdentificationHelper(session).ShouldIdentifyPayment());

                var surcharge = new RbaSurchargeRemovalHelper(session);
                Assert.False(surcharge.IsSurchargeRemovalEnabled());
                var sale = new SaleEvent { CanApplySurcharge = true };
                surcharge.ApplySurchargeRemovalIfRequired(sale);
                // With removal off, the sale keeps its surcharge flag as set.
                Assert.True(sale.CanApplySurcharge);
            }
        }
    
        [Fact]
        public void Each_lookup_lists_the_records_of_its_kind_in_the_file()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Item>().Add(new Item { Id = 1, ItemNumber = "W1", ItemName = "Widget" });
                database.Table<TaxCode>().Add(new TaxCode { Id = 1, Code = "GST", Rate = 10 });
                database.Table<Category>().Add(new Category { Id = 1, Identifier = "NTH", Name = "North", IsActive = true });
                database.Table<Currency>().Add(new Currency { Id = 1, Code = "NZD", IsVisible = true });
                database.Table<Location>().Add(new Location { Id = 1, Identifier = "WH1", Name = "Warehouse", IsVisible = true });
                database.Table<Activity>().Add(new Activity { Id = 1, Identifier = "CONS", Name = "Consulting" });
                database.Table<PaymentMethod>().Add(new PaymentMethod { Id = 1, Description = "Cheque" });
                database.Table<ReferralSource>().Add(new ReferralSource { Id = 1, Description = "Website" });
                database.Table<EmploymentClassification>().Add(new EmploymentClassification { Id = 1, Description = "Casual" });
                database.Table<SuperannuationFund>().Add(new SuperannuationFund { Id = 1, Description = "Harbour Super" });
                database.Table<Comment>().Add(new Comment { Id = 1, Description = "Thank you" });
                database.Save();

                // Each lookup must list exactly the one record seeded for its kind; Count's -1
                // makes a missing list fail this comparison as well.
                Assert.Equal(Enumerable.Repeat(1, 11), new[]
                {
                    Count<ItemLookupController>(file),
                    Count<TaxCodeLookupController>(file),
                    Count<CategoryLookupController>(file),
                    Count<CurrencyLookupController>(file),
                    Count<LocationLookupController>(file),
                    Count<ActivityLookupController>(file),
                    Count<PaymentMethodLookupController>(file),
                    Count<ReferralSourceLookupController>(file),
                    Count<EmploymentClassificationLookupController>(file),
                    Count<SuperannuationFundLookupController>(file),
                    Count<CommentLookupController>(file),
                });
            }
        }

        [Fact]
        public void User_invoice_bill_and_form_template_lookups_list_the_stored_records_through_their_filters()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                database.Table<Account>().Add(new Account { Id = 3, AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors" });
                database.Table<Account>().Add(new Account { Id = 4, AccountType = AccountType.Liability, AccountNumber = "2200", Name = "Trade Creditors" });
                database.Table<Account>().Add(new Account { Id = 5, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
                // Default receivable and payable accounts are set before the sales and bills are
                // inserted through their services.
                database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = VALNEVIK.Huxley.API.Core.DefaultAccountSettingType.AccountsReceivable, AccountId = 3 });
                database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = VALNEVIK.Huxley.API.Core.DefaultAccountSettingType.AccountsPayable, AccountId = 4 });
                database.Table<User>().Add(new User { Id = database.NextId<User>(), UserName = "Zoe" });
                database.Table<User>().Add(new User { Id = database.NextId<User>(), UserName = "(SYSTEM)", IsSystem = true });
                database.Save();
                var session = file.Context();
                // One sale with customer PO PO-7 and one without, each 100 posted to Sales.
                foreach (var po in new[] { "PO-7", null })
                {
                    var sale = (SaleEvent)session.CreateService<ISaleEventService>().GetNewItem();
                    sale.CardId = 1;
                    sale.CustomerPO = po;
                    sale.Lines.Add(new SaleLine { Description = "Catering", Amount = 100m, AccountId = 5 });
                    session.CreateService<ISaleEventService>().InsertItem(sale, out _);
                }
                // One bill without a supplier invoice number and one with SI-9, each 50.
                foreach (var supplierInvoice in new[] { null, "SI-9" })
                {
                    var bill = (PurchaseEvent)session.CreateService<IIntPurchaseEventService>().GetNewItem();
                    bill.CardId = 3;
                    bill.SupplierInvoiceNumber = supplierInvoice;
                    bill.Lines.Add(new PurchaseLine { Description = "Freight in", Amount = 50m, AccountId = 5 });
                    session.CreateService<IIntPurchaseEventService>().InsertItem(bill, out _);
                }

                var users = Lookup<UserLookupController>(file);
                Assert.Contains(users.DataList, u => u.BusinessObject.UserName == "Zoe");
                Assert.Contains(users.DataList, u => u.BusinessObject.UserName == "(SYSTEM)");
                // Exactly one stored user is left out of the active list.
                Assert.Equal(users.DataList.Count - 1, users.GetActiveList().Count);

                var invoices = Lookup<InvoiceLookupController>(file);
                // Each inserted sale got its own non-empty invoice number.
                Assert.Equal(2, invoices.DataList.Select(i => i.BusinessObject.InvoiceNumber).Where(n => !string.IsNullOrEmpty(n)).Distinct().Count());
                // No payment was made, so each invoice's balance due is its full 100.
                Assert.All(invoices.DataList, i => Assert.Equal(100m, i.BusinessObject.BalanceDue));
                // The list must already be in invoice-number order: it equals its own numbers
                // sorted.
                Assert.Equal(invoices.DataList.Select(i => i.BusinessObject.InvoiceNumber).OrderBy(n => n), invoices.DataList.Select(i => i.BusinessObject.InvoiceNumber));
                invoices.SearchFilter = InvoiceLookupFilter.CustomerPO;
                // Under the CustomerPO filter the sale with no PO drops out.
                Assert.Equal(new[] { "PO-7" }, invoices.DataList.Select(i => i.BusinessObject.CustomerPO));

                var bills = Lookup<BillLookupController>(file);
                // Each inserted bill got its own non-empty bill number and owes its full 50.
                Assert.Equal(2, bills.DataList.Select(b => b.BusinessObject.BillNumber).Where(n => !string.IsNullOrEmpty(n)).Distinct().Count());
                Assert.All(bills.DataList, b => Assert.Equal(50m, b.BusinessObject.BalanceDue));
                bills.SearchFilter = BillLookupFilter.SupplierInvoice;
                // Under the SupplierInvoice filter the bill with no supplier invoice drops out.
                Assert.Equal(new[] { "SI-9" }, bills.DataList.Select(b => b.BusinessObject.SupplierInvoice));

                var templates = Lookup<FormTemplateLookupController>(file);
                templates.FormCategory = FormCategories.Invoice;
                // Form templates are listed by category; the Items subcategory then narrows the
                // list to its own template.
                Assert.Equal(new[] { "Plain Invoice" }, templates.DataList.Select(t => t.BusinessObject.TemplateInfo.FormTemplateDisplayName));
                templates.FormSubCategory = FormSubCategories.Items;
                Assert.Equal(new[] { "Plain Items" }, templates.DataList.Select(t => t.BusinessObject.TemplateInfo.FormTemplateDisplayName));
            }
        }

        private static int Count<T>(OpenCompanyFile file) where T : class, IController, new()
        {
            // DataList is read by reflection because the lookups share no typed list property
            // here; -1 marks a list that is null or not an ICollection, and a controller without
            // DataList throws.
            var list = typeof(T).GetProperty("DataList").GetValue(Lookup<T>(file)) as System.Collections.ICollection;
            return list?.Count ?? -1;
        }
    }
}

/*
 * Checks that card screens store and show card data in a real company file. Each test opens an
 * OpenCompanyFile and either puts rows straight into its tables or enters them through a
 * controller or view. It then checks the result, often after Reopen, so the values are read back
 * from storage and not from the open session. Screen builds a controller over the file's context,
 * so the file must be open before any screen is made. Button presses, picks and view lookups come
 * from helpers in other test classes.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Cards;
using VALNEVIK.Huxley.UI.Controllers.Utils.Cards;
using VALNEVIK.Huxley.UI.Framework.Exception;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>
    /// Every class in the "Company file" collection is one xUnit collection, so these tests run one
    /// at a time, never in parallel with each other.
    /// </summary>
    [Collection("Company file")]
    public class CardsTests
    {
        /// <summary>The screen made as the presenter makes it, over a session of the file (card screens are not mapped to view types yet).</summary>
        private static T Screen<T>(OpenCompanyFile file, EntityInfo entityInfo) where T : class, IController, new()
        {
            // The parameterless constructor gives a controller that is not set up yet; it cannot
            // be used until InitializeController has run.
            var controller = new T();
            // The EntityInfo sets which record the controller works on: a null id with
            // EditMode.New gives a blank record, and an id with EditMode.Edit loads that record.
            controller.InitializeController(UIContextFactory.ForController(file.Context(), typeof(T)), entityInfo);
            return controller;
        }

        [Fact]
        public void A_customer_entered_on_the_card_screen_is_shown_again_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                // A new, blank card of the customer kind.
                var card = Screen<CardDetailController>(file, new EntityInfo(null, null, EditMode.New, CardType.Customer));
                card.DataRecord.CardID = "CUS001";
                card.DataRecord.CompanyName = "Harbour Traders";
                // SaveSuccess is checked here, so a failed save fails the test at this point and
                // not later, after the reopen.
                Assert.True(card.SaveChanges(new[] { card.DataRecord }).SaveSuccess);

                // Reopening drops the session, so every check below reads what was written to the
                // file.
                file.Reopen();

                // Single also shows that the save stored exactly one card.
                var stored = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Card>().Single();
                Assert.Equal(CardType.Customer, stored.Type);
                // Opening by the stored Id in edit mode loads the saved card back into a new
                // controller.
                var reopened = Screen<CardDetailController>(file, new EntityInfo(null, stored.Id, EditMode.Edit, CardType.Customer));
                Assert.Equal("Harbour Traders", reopened.DataRecord.CompanyName);
                Assert.Equal("CUS001", reopened.DataRecord.CardID);
            }
        }

        [Fact]
        public void A_customers_payment_method_and_notes_recorded_on_its_cards_payment_details_are_kept_and_the_part_opens_again()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                FindAndAgedOpenTests.NewCard(file, "Customer", "Harbour Cafe");
                // This test goes through the open views and their buttons, as a user would, and
                // not through controllers directly.
                ViewJoinTests.Press(TimeBillingSalesTests.OpenCard(file, "Harbour Cafe"), "Payment Details");
                var details = ViewJoinTests.View(file, UIViewType.CardPaymentDetailsCustomer);
                FindAndAgedOpenTests.Pick(details, "Payment Method", "Direct Transfer");
                ViewFieldsTests.Field(details, null, "Notes").Text = "Pays on Fridays";
                // Pressing Record is what stores the payment method and notes; the reopen below
                // shows they reached the file.
                ViewJoinTests.Press(details, "Record");
                file.Reopen();

                ViewJoinTests.Press(TimeBillingSalesTests.OpenCard(file, "Harbour Cafe"), "Payment Details");
                var reopened = ViewJoinTests.View(file, UIViewType.CardPaymentDetailsCustomer);
                // Both fields are compared as one tuple, so a failure shows the two values
                // together.
                Assert.Equal(("Direct Transfer", "Pays on Fridays"), (ViewFieldsTests.Field(reopened, null, "Payment Method").Text, ViewFieldsTests.Field(reopened, null, "Notes").Text));
            }
        }

        [Fact]
        public void Combining_cards_moves_the_secondary_cards_history_to_the_primary_and_refuses_cards_of_different_kinds()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // Cards 1 and 2 are customers and card 3 is a supplier, so the pairing 1 with 3
                // must be refused and 1 with 2 must be accepted.
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Kept" });
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Customer, CardID = "C2", Name = "Merged" });
                database.Table<Card>().Add(new Card { Id = 3, Type = CardType.Supplier, CardID = "S1", Name = "Supplier" });
                // The contact log belongs to card 2, the card that is merged away.
                database.Table<ContactLog>().Add(new ContactLog { Id = 1, CardId = 2 });
                // Each card has one register row for the same year, with amounts 5 and 7.
                database.Table<CardRegister>().Add(new CardRegister { Id = 1, CardId = 1, Year = 2026, Amount = 5 });
                database.Table<CardRegister>().Add(new CardRegister { Id = 2, CardId = 2, Year = 2026, Amount = 7 });
                // The rows are saved before any screen is built, so the controllers read them from
                // the file.
                database.Save();

                var refused = Screen<CombineCardsController>(file, new EntityInfo(null, null, EditMode.New));
                refused.DataRecord.PrimaryCard = refused.GetCardByID(1);
                refused.DataRecord.SecondaryCard = refused.GetCardByID(3);
                // A customer combined with a supplier raises a validation exception, and no save
                // result is returned.
                var error = Assert.Throws<HuxleyUIValidationException>(() => refused.SaveChanges(new[] { refused.DataRecord }));
                Assert.Contains("same type", error.Message);

                // A new controller is used for the real combine, so nothing from the refused
                // attempt carries over.
                var combine = Screen<CombineCardsController>(file, new EntityInfo(null, null, EditMode.New));
                combine.DataRecord.PrimaryCard = combine.GetCardByID(1);
                combine.DataRecord.SecondaryCard = combine.GetCardByID(2);
                Assert.True(combine.SaveChanges(new[] { combine.DataRecord }).SaveSuccess);

                file.Reopen();

                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // Card 2 is gone and cards 1 and 3 remain; the ids are sorted, so table order does
                // not matter.
                Assert.Equal(new[] { 1, 3 }, database.Table<Card>().Select(c => c.Id).OrderBy(i => i));
                // The contact log now points to the primary card, id 1.
                Assert.Equal(1, database.Table<ContactLog>().Single().CardId);
                // The two register rows for the same year become one row with 5 + 7 = 12.
                Assert.Equal(12, database.Table<CardRegister>().Single().Amount);
            }
        }
            [Fact]
        public void The_credit_and_hold_screen_counts_only_what_the_customer_owes_past_its_due_date()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Owing" });
                // Invoice 1 was due yesterday, with 100 billed and 30 paid, so 70 is still owed
                // past its due date.
                database.Table<SaleEvent>().Add(new SaleEvent { Id = 1, CardId = 1, InvoiceNumber = "1", DueDate = DateTime.Today.AddDays(-1), TotalAmount = 100, AmountPaid = 30 });
                // Invoice 2 falls due today, so its 50 is not past due yet.
                database.Table<SaleEvent>().Add(new SaleEvent { Id = 2, CardId = 1, InvoiceNumber = "2", DueDate = DateTime.Today, TotalAmount = 50 });
                database.Save();

                // The customer loaded through the card service is wrapped once, and this same
                // object is expected back from the screen.
                var customer = new UICustomer((ICustomer)file.Context().CreateService<ICardService>().GetItemById(1));
                var hold = Screen<CustomerCreditAndHoldController>(file, new EntityInfo(null, 1, EditMode.Edit, customer));
                Assert.Same(customer, hold.CustomerParameter);
                // 70 comes only from invoice 1 (100 − 30); the 50 due today is left out.
                Assert.Equal(70, hold.GetCurrentlyPastDue());
            }
        }
            [Fact]
        public void The_card_list_shows_the_chosen_kind_of_card_by_name_and_inactive_cards_only_when_asked()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // Zenith is added before Anchor, so the expected alphabetical order shows that the
                // list sorts the rows itself.
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", CompanyName = "Zenith Cafe" });
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Customer, CardID = "C2", CompanyName = "Anchor Bakery" });
                // IsVisible = false marks this card as inactive; it must stay hidden until
                // ShowInactive is set.
                database.Table<Card>().Add(new Card { Id = 3, Type = CardType.Customer, CardID = "C3", CompanyName = "Closed Shop", IsVisible = false });
                // The supplier must never appear under the customer filter.
                database.Table<Card>().Add(new Card { Id = 4, Type = CardType.Supplier, CardID = "S1", CompanyName = "Mill Supplies" });
                database.Save();

                using (var list = Screen<CardSummaryListController>(file, new EntityInfo()))
                {
                    list.SetFilterType(CardSearchType.Customer);
                    var rows = list.DataList;
                    // The rows are not filled in at once after the filter is set, so the test
                    // polls until some arrive.
                    WaitFor(() => rows.Count > 0);
                    Assert.Equal(new[] { "Anchor Bakery", "Zenith Cafe" }, rows.Select(r => r.CardName));

                    list.ShowInactive = true;
                    list.RefreshGridWithActiveStatus();
                    // After the refresh the inactive card appears in its alphabetical place, and
                    // the supplier is still left out.
                    Assert.Equal(new[] { "Anchor Bakery", "Closed Shop", "Zenith Cafe" }, list.DataList.Select(r => r.CardName));
                }
            }
        }

        /// <summary>
        /// Polls done at most 500 times, with a 10 ms sleep each time, so it waits about five
        /// seconds in all. It never throws when time runs out; the next assertion fails instead.
        /// </summary>
        private static void WaitFor(Func<bool> done)
        {
            for (var i = 0; i < 500 && !done(); i++)
            {
                // DoEvents runs pending Windows Forms messages on this thread, so work queued to
                // the UI can finish between checks.
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }
    
        [Fact]
        public void The_aged_analysis_of_a_card_opens_as_receivables_for_a_customer_and_payables_for_a_supplier()
        {
            using (var file = new OpenCompanyFile())
            {
                // Messages raised by the screens go to this alert and not to a dialog that would
                // block the test.
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
                database.Save();
                // Card 1 is the customer, so its aged analysis should open as receivables.
                file.Open<CardDetailController>(UIViewType.Card, new EntityInfo(null, 1, EditMode.Edit, CardType.Customer)).LaunchAgedAnalysis();
                Assert.IsType<AgedReceivableAnalysisController>(((GenericView)file.Presenter.GetOpenFormOfType(UIViewType.ReceivableAnalysis)).Controller);
                // All forms are closed, so the next lookup by view type can only find the
                // supplier's analysis.
                file.Presenter.CloseAllFormsExcept();
                file.Open<CardDetailController>(UIViewType.Card, new EntityInfo(null, 2, EditMode.Edit, CardType.Supplier)).LaunchAgedAnalysis();
                Assert.IsType<AgedPayableAnalysisController>(((GenericView)file.Presenter.GetOpenFormOfType(UIViewType.AgedPayableAnalysis)).Controller);
            }
        }
    }
}

/*
 * Checks that customer cards are synchronised with a contact folder in both directions and that
 * the chosen update rule decides which side wins. FileWithCustomer points the contact folders into
 * the test file's own folder before signing in and adding one customer card, so each test starts
 * from one card and no contacts. Synchronise sets the rule and direction on the controller and
 * runs it without the screen, returning it so its counters and log can be read. Click drives the
 * real screens by pressing their Synchronise button. Customers reads the contact folder again each
 * time, so it shows what was saved.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.MsOffice.Integration.ExOutlook;
using VALNEVIK.Huxley.MsOffice.Integration.OutlookSync;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Integration.OutlookSync;
using VALNEVIK.Huxley.UI.Model.Context;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class OutlookSyncTests
    {
        /// <summary>The file, signed in as its Administrator, with the contact folders kept beside it and one customer card.</summary>
        private static OpenCompanyFile FileWithCustomer()
        {
            var file = new OpenCompanyFile();
            // Set first because the path is static: every folder created afterwards, including
            // those in the assertions, reads and writes contacts under this file's folder.
            ExMAPIFolder.ContactsPath = Path.Combine(file.Folder, "Contacts");
            SignIn(file);
            var card = file.Context().CreateService<ICardService>().GetNewCustomer();
            card.IsIndividual = true;
            card.Name = "Smith";
            card.Name2 = "Jo";
            card.CardID = "CUS001";
            card.Notes = "Pays late";
            // Addresses[1] is the address that maps to the contact's business city and phone, as
            // the first test asserts.
            card.Addresses[1] = new Address { City = "Perth", Phone01 = "555 1000" };
            file.Context().CreateService<ICardService>().InsertItem(card);
            return file;
        }

        /// <summary>
        /// Signs in as Administrator with an empty password through the user-login context rather
        /// than the login screen.
        /// </summary>
        private static void SignIn(OpenCompanyFile file) => ((UserLoginContext)UIContextFactory.Create(file.Presenter, UIViewType.UserLogin)).Login("Administrator", string.Empty);

        private static OutlookSynchronisationController Synchronise(OpenCompanyFile file, SyncUpdateRules rule, bool import = false)
        {
            var sync = file.Open<OutlookSynchronisationController>(UIViewType.OutlookSynchronisation);
            sync.LastSelectedUpdateRule = rule;
            sync.IsImport = import;
            OutlookSynchronisationRun.Run(sync);
            return sync;
        }

        /// <summary>
        /// Looks only at buttons inside FlowLayoutPanels on the open form; Single throws unless
        /// exactly one is labelled Synchronise.
        /// </summary>
        private static void Click(OpenCompanyFile file, UIViewType viewType) =>
            ((Form)file.Presenter.GetOpenFormOfType(viewType)).Controls.OfType<FlowLayoutPanel>().SelectMany(p => p.Controls.OfType<Button>()).Single(b => b.Text == "Synchronise").PerformClick();

        private static List<IExContactItem> Customers() => new ExMAPIFolder().GetFolder("Customers").Items.ToList();

        [Fact]
        public void Cards_are_written_to_their_contact_folder_and_a_contact_changed_there_updates_its_card()
        {
            using (var file = FileWithCustomer())
            {
                file.Window.Show();
                // The argument array selects customer cards; pressing Synchronise on the settings
                // form then opens the synchronisation form read back below.
                file.Open<OutlookSynchronisationSettingsController>(UIViewType.OutlookSyncSettings, new EntityInfo(null, null, new object[] { null, CardType.Customer }));
                Click(file, UIViewType.OutlookSyncSettings);
                var sync = (OutlookSynchronisationController)((GenericView)file.Presenter.GetOpenFormOfType(UIViewType.OutlookSynchronisation)).Controller;
                // Export only, so the run writes the card out and reads nothing back.
                sync.IsImport = false;
                Click(file, UIViewType.OutlookSynchronisation);
                Assert.Equal(1, sync.TotalCardsAdded);
                var contact = Customers().Single();
                // Name goes to LastName, Name2 to FirstName, the card ID to User1, and
                // Addresses[1] to the business city and phone.
                Assert.Equal(new[] { "Smith", "Jo", "CUS001", "Perth", "555 1000" }, new[] { contact.LastName, contact.FirstName, contact.User1, contact.BusinessAddressCity, contact.BusinessTelephoneNumber });
                // EndsWith because the notes are the end of the contact body, not the whole of it.
                Assert.EndsWith("Pays late", contact.Body);

                // Only the phone differs now, so an OtoA run updates exactly one card from its
                // contact.
                contact.BusinessTelephoneNumber = "555 2000";
                contact.Save();
                Assert.Equal(1, Synchronise(file, SyncUpdateRules.OtoA).TotalCardsUpdated);
                // Reopening and signing in again proves the update and the chosen rule were saved
                // with the file.
                file.Reopen();
                SignIn(file);

                var card = file.Context().CreateService<ICardService>().GetAllItems().Single();
                Assert.Equal(new[] { "555 2000", "Perth", "Pays late" }, new[] { card.Addresses[1].Phone01, card.Addresses[1].City, card.Notes });
                // The contact's CustomerID holds the card's id, which is what links the pair.
                Assert.Equal(card.Id.ToString(), Customers().Single().CustomerID);
                Assert.Equal(SyncUpdateRules.OtoA, file.Open<OutlookSynchronisationController>(UIViewType.OutlookSynchronisation).LastSelectedUpdateRule);
            }
        }

        [Fact]
        public void Where_card_and_contact_differ_the_rule_decides_which_wins_and_imported_contacts_need_a_name()
        {
            using (var file = FileWithCustomer())
            {
                // The first run creates the contact, so card and contact start equal before the
                // card's phone is changed.
                Synchronise(file, SyncUpdateRules.AtoO);
                var cards = file.Context().CreateService<ICardService>();
                var card = cards.GetAllItems().Single();
                card.Addresses[1].Phone01 = "555 3000";
                cards.UpdateItem(card);

                // With DoNotUpdate the differing pair is skipped, logged as a comma-separated line
                // starting Skip, folder, card ID and name, and the contact keeps 555 1000.
                var skipped = Synchronise(file, SyncUpdateRules.DoNotUpdate);
                Assert.Equal(1, skipped.TotalCardsSkipped);
                Assert.StartsWith("Skip,Customers,CUS001,Smith", skipped.LogStrings.Single());
                Assert.Equal("555 1000", Customers().Single().BusinessTelephoneNumber);

                Synchronise(file, SyncUpdateRules.AtoO);
                Assert.Equal("555 3000", Customers().Single().BusinessTelephoneNumber);
                // After the AtoO run the two agree, so an OtoA run counts the pair as skipped
                // rather than updated.
                Assert.Equal(1, Synchronise(file, SyncUpdateRules.OtoA).TotalCardsSkipped);

                var folder = new ExMAPIFolder().GetFolder("Customers");
                // One new contact has only a company name and another only a first name.
                var added = folder.Items.Add();
                added.CompanyName = "Harbour Traders";
                added.Save();
                var nameless = folder.Items.Add();
                nameless.FirstName = "Ann";
                nameless.Save();
                // The import adds the company contact, rejects the one with only a first name, and
                // skips the already linked customer, giving one of each.
                var imported = Synchronise(file, SyncUpdateRules.OtoA, import: true);
                Assert.Equal(new[] { 1, 1, 1 }, new[] { imported.TotalCardsAdded, imported.TotalCardsRejected, imported.TotalCardsSkipped });
                var company = cards.GetAllItems().Single(c => c.CompanyName == "Harbour Traders");
                // A contact with only a company name becomes a company card, and its contact is
                // linked back by the new card's id.
                Assert.False(company.IsIndividual);
                Assert.Equal(company.Id.ToString(), Customers().Single(c => c.CompanyName == "Harbour Traders").CustomerID);
            }
        }
    }
}

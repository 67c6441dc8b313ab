/*
 * Runs one synchronisation pass between cards of the controller's default card type and the
 * contacts in that type's folder. It resets the controller's counters and log lines, creates the
 * folder if it is missing, then goes one way according to IsImport. Pairs of card and contact that
 * already exist go through Reconcile, which applies the last selected update rule. At the end, the
 * rule and the export-inactive setting are saved and the log is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.MsOffice.Integration.ExOutlook;
using VALNEVIK.Huxley.MsOffice.Integration.OutlookSync;
using VALNEVIK.Huxley.UI.Controllers.Integration.OutlookSync;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// The Synchronise action of the synchronisation screen, for the kind of card chosen. Exporting
    /// adds a contact for each card without one; importing adds a card for each valid contact without
    /// one. A card and contact found together are updated by the chosen rule where their details
    /// differ, else skipped. The rule is kept for the user and the counts and lines go to the log file.
    /// </summary>
    public static class OutlookSynchronisationRun
    {
        public static void Run(OutlookSynchronisationController sync)
        {
            var type = sync.DefaultCardType;
            var folder = sync.getOutlookCardType(type);
            // The counters and log lines live on the controller, so they are reset here and each
            // run reports only itself.
            sync.TotalCardsAdded = sync.TotalCardsUpdated = sync.TotalCardsSkipped = sync.TotalCardsRejected = 0;
            sync.LogStrings = new List<string>();
            if (!sync.FolderExists(folder))
            {
                // Creating the folder first means an export to a new folder finds it present.
                sync.CreateOutlookFolder(folder);
            }
            if (sync.IsImport)
            {
                // The matching contacts are taken as a list first, so the loop works on a fixed
                // set while cards are added.
                foreach (var contact in sync.GetContactsFromOutlook(folder).Where(c => sync.ContactIsCardType(c, type)).ToList())
                {
                    // An invalid contact is counted and logged as rejected, and it is never
                    // matched to a card.
                    if (!sync.IsItemValid(contact))
                    {
                        sync.TotalCardsRejected++;
                        sync.LogRejectItem(contact);
                        continue;
                    }
                    var card = (IIntCard)sync.GetCardForContact(contact);
                    if (card == null)
                    {
                        // The add is counted once CreateCard returns, before AddNewCard runs. A
                        // failure in either step is logged against the contact, and the loop goes
                        // on.
                        Try(sync, contact, () => { var newCard = sync.CreateCard(contact, null, type, false); sync.TotalCardsAdded++; sync.AddNewCard(newCard, contact); });
                    }
                    else
                    {
                        Reconcile(sync, card, contact, folder);
                    }
                }
            }
            else
            {
                // Export steps are not wrapped in Try, so an exception here leaves Run before the
                // rule and log are saved.
                foreach (var lookup in sync.GetCardList(type).ToList())
                {
                    var card = (IIntCard)sync.GetCardById(lookup.Id);
                    if (sync.ItemExists(card, folder))
                    {
                        Reconcile(sync, card, sync.GetContactItem(card, folder), folder);
                    }
                    else
                    {
                        sync.TotalCardsAdded++;
                        sync.AddCardToOutlook(card, folder);
                    }
                }
            }
            sync.SaveSyncUpdateRuleUserProperty(sync.LastSelectedUpdateRule, sync.IsExportInactiveCard);
            sync.saveLog();
        }

        private static void Reconcile(OutlookSynchronisationController sync, IIntCard card, IExContactItem contact, string folder)
        {
            // A pair with no conflict is always skipped, and so is every pair under DoNotUpdate.
            if (!sync.IsConflict(card, contact) || sync.LastSelectedUpdateRule == SyncUpdateRules.DoNotUpdate)
            {
                sync.TotalCardsSkipped++;
                sync.LogSkipItem(card);
                return;
            }
            // Under AtoO the card's details are written to the contact. Under any other rule, the
            // card is rebuilt from the contact.
            if (sync.LastSelectedUpdateRule == SyncUpdateRules.AtoO)
            {
                sync.TotalCardsUpdated++;
                sync.UpdateCardToOutlook(card, folder);
            }
            else
            {
                // The card is rebuilt from the contact onto the existing card, keeping its type.
                // The last argument is the opposite of SyncUpdateAll.
                Try(sync, contact, () => { var updated = sync.CreateCard(contact, card, card.Type, !sync.SyncUpdateAll); sync.TotalCardsUpdated++; sync.UpdateExistingCard(updated, contact); });
            }
        }

        private static void Try(OutlookSynchronisationController sync, IExContactItem contact, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                // Only the contact and the exception are logged. The caller's loop continues with
                // the next item.
                sync.LogExceptionItem(contact, ex);
            }
        }
    }
}

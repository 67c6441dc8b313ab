/*
 * Loads, edits and removes bank feed accounts. GetContainerObject hands the screen the stored
 * accounts passed through Database.Copy. ProcessContainerObject has the screen fill a fresh
 * container, throws on errors, writes each account's AccountId onto the stored row with the same
 * Id, then saves and raises ProcessContainerSuccess. DeleteBankFeedAccount removes stored rows by
 * id and saves at once.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.Utilities.Eventing;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The manage bank feeds screen's context: the file's bank feed accounts, each linked to a ledger account, saved and removed.</summary>
    public class ManageBankFeedsContext : UIContext, IManageBankFeedsContext, IUIContainerContext<IManageBankFeedsContainer>, IUIContainerProcessContext
    {
        public ManageBankFeedsContext(IUIContext context) : base(context)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        public IManageBankFeedsContainer GetContainerObject()
        {
            return new ManageBankFeedsContainer { BankFeedAccounts = Database.Table<BankFeedAccount>().Select(Database.Copy).ToList<IBankFeedAccount>() };
        }

        public void ResetContainer()
        {
        }

        public void DeleteBankFeedAccount(UIBankFeedAccount bankFeedAccount)
        {
            var feeds = Database.Table<BankFeedAccount>();
            // Matches are collected into a list before any is removed, so the table is not changed
            // while the query over it is still running. An id with no stored row removes nothing
            // but still saves.
            foreach (var feed in feeds.Where(a => a.Id == bankFeedAccount.BusinessObject.Id).ToList())
            {
                feeds.Remove(feed);
            }
            Database.Save();
        }

        /// <summary>Has the screen put the accounts in a container, stops at errors, then keeps each account's link.</summary>
        public SaveResult ProcessContainerObject()
        {
            var container = new ManageBankFeedsContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            // Only errors stop the save; warnings are neither raised nor acted on here.
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            // A null account list changes nothing. Accounts whose Id has no stored row are skipped
            // rather than inserted, and AccountId is the only field written back.
            foreach (var account in container.BankFeedAccounts ?? new IBankFeedAccount[0])
            {
                var stored = Database.Table<BankFeedAccount>().FirstOrDefault(a => a.Id == account.Id);
                if (stored != null)
                {
                    stored.AccountId = account.AccountId;
                }
            }
            Database.Save();
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            // The result carries the container the screen filled.
            return new SaveResult { SavedObject = container };
        }
    }
}

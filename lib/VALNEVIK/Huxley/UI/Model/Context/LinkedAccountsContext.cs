/*
 * Reads and saves linked accounts. GetLinkedAccountContainerObject asks the default account
 * settings service for one account per setting type, and GetContainerObject lists every account to
 * choose from. In a save, the screen fills a fresh container through SetContainerContents; errors
 * throw and warnings go to ProcessValidationMessages. Only then are the settings written and
 * ProcessContainerSuccess raised.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.Utilities.Eventing;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// Gives a linked account for every purpose (the stored one, or one with no account) and saves
    /// the ones a screen puts in the container into the store the posting services read.
    /// </summary>
    public class LinkedAccountsContext : UIContext, ILinkedAccountsContext
    {
        public LinkedAccountsContext(IUIContext session) : base(session)
        {
        }

        /// <summary>
        /// Handlers fill the container held by the args and add validation results;
        /// ProcessContainerObject acts only on what they leave there.
        /// </summary>
        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        public ILinkedAccountsContainer GetLinkedAccountContainerObject()
        {
            var service = CreateService<IDefaultAccountSettingsService>(false);
            // Distinct drops the repeated values Enum.GetValues yields when two members share a
            // number; NoSetting gets no entry.
            return new LinkedAccountsContainer
            {
                DefaultAccountSetting = Enum.GetValues(typeof(DefaultAccountSettingType)).Cast<DefaultAccountSettingType>().Distinct()
                    .Where(t => t != DefaultAccountSettingType.NoSetting).Select(service.GetDefaultAccount).ToList(),
            };
        }

        public ILinkedAccountsContainer GetContainerObject()
        {
            return new LinkedAccountsContainer { AccountList = Database.FindAll<IAccount>().ToList() };
        }

        public void ResetContainer()
        {
        }

        public SaveResult ProcessContainerObject()
        {
            var container = new LinkedAccountsContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            // Any error stops the save with an exception carrying only the errors, not the
            // warnings.
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            if (args.ValidationResults.Any())
            {
                // Proceed starts true, so with no handler attached, or one that leaves it, the
                // save goes on; a handler sets it false to cancel.
                var messages = new ProcessValidationMessageArgs(args.ValidationResults) { Proceed = true };
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }
            // Still null after the handlers means there is nothing to write, so the save is
            // reported as failed without calling the service.
            if (container.DefaultAccountSetting == null)
            {
                return new SaveResult { SaveSuccess = false };
            }
            CreateService<IDefaultAccountSettingsService>().UpdateDefaultAccounts(container.DefaultAccountSetting);
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SaveSuccess = true };
        }
    }
}

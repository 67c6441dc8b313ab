/*
 * Serves the bank feed rule detail screen by handing out a container with one stored rule or an
 * empty one, and by saving the rule the screen writes into a new container. Saving works through
 * events. SetContainerContents lets the screen fill the container and report validation results.
 * ProcessValidationMessages lets the screen accept or refuse warnings. ProcessContainerSuccess
 * reports that the save finished. Nothing is kept between calls, so each call works on its own
 * container.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.Utilities.Eventing;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The bank feed rule screen's context: loads a stored rule and saves the rule the screen puts in its container.</summary>
    public class BankFeedsTransactionRuleDetailContext : UIContext, IBankFeedRuleDetailContext, IUIContainerProcessContext
    {
        public BankFeedsTransactionRuleDetailContext(IUIContext context) : base(context)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        public IBankFeedsRuleContainer GetContainerObject(int ruleId)
        {
            var rule = CreateService<IBankFeedRuleService>(false).GetItemById(ruleId);
            // An unknown id gives null rather than an empty container, so callers can tell a
            // missing rule from a new one.
            return rule == null ? null : new BankFeedsRuleContainer { BankFeedRule = rule };
        }

        public IBankFeedsRuleContainer GetNewContainerObject()
        {
            return new BankFeedsRuleContainer();
        }

        /// <summary>
        /// Left empty because no container is cached here: every load and save builds a new one.
        /// </summary>
        public void ResetContainer()
        {
        }

        /// <summary>Has the screen put its rule in a container, stops at errors, then keeps the rule.</summary>
        public SaveResult ProcessContainerObject()
        {
            var container = new BankFeedsRuleContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            // Only warnings remain at this point. A handler may set Proceed to false to cancel,
            // and with no handler the save goes ahead.
            if (args.ValidationResults.Any())
            {
                var messages = new ProcessValidationMessageArgs(args.ValidationResults) { Proceed = true };
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }
            var rule = container.BankFeedRule;
            // If the screen leaves the rule unset, nothing is stored, yet success is still raised
            // and SavedObject is null.
            if (rule != null)
            {
                var rules = CreateService<IBankFeedRuleService>();
                // IsNew picks an insert for a rule not yet stored and an update for an existing
                // one.
                rule = rule.IsNew ? rules.InsertItem(rule) : rules.UpdateItem(rule);
            }
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = rule };
        }
    }
}

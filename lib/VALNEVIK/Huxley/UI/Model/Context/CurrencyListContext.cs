/*
 * Loads the file's currencies, with the local currency code and name, for the currencies screen,
 * and saves the screen's edited list. Saving asks the screen, through SetContainerContents, to
 * fill an empty container and report validation results. Errors stop the save, and
 * ProcessValidationMessages can cancel it on warnings. Otherwise each currency is inserted or
 * updated, and ProcessContainerSuccess is raised.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.Utilities.Eventing;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The currencies screen's context: the currencies of the file with the local currency, saved together.</summary>
    public class CurrencyListContext : UIContext, ICurrencyListContext
    {
        public CurrencyListContext(IUIContext context) : base(context)
        {
            // One UICache over the file's database is made per context and kept for the context's
            // life.
            Cache = new UICache(Database);
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        public IUICache Cache { get; }

        public ICurrencyListContainer GetContainerObject()
        {
            return new CurrencyListContainer
            {
                LocalCurrencyCode = CompanySettings.LocalCurrencyFormat.CurrencyCode,
                LocalCurrencyName = CompanySettings.LocalCurrencyFormat.CurrencyName,
                CurrencyList = CreateService<ICurrencyService>(false).GetAllItems().ToList()
            };
        }

        public void ResetContainer()
        {
        }

        /// <summary>Has the screen put its changed currencies in a container, then stores each of them.</summary>
        public SaveResult ProcessContainerObject()
        {
            var container = new CurrencyListContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                // Only the error results are passed on in the exception, and nothing is stored.
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            if (args.ValidationResults.Any())
            {
                // Proceed starts true, so with no handler attached, warnings do not block the
                // save. A handler sets it false to cancel.
                var messages = new ProcessValidationMessageArgs(args.ValidationResults) { Proceed = true };
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }

            var service = CreateService<ICurrencyService>();
            // A container that the screen left without a list stores nothing and still reports
            // success.
            foreach (var currency in container.CurrencyList ?? Enumerable.Empty<VALNEVIK.Huxley.API.Entities.ICurrency>())
            {
                if (currency.IsNew)
                {
                    service.InsertItem(currency);
                }
                else
                {
                    service.UpdateItem(currency);
                }
            }
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = container.CurrencyList };
        }
    }
}

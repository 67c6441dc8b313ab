using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Base
{
    public static class ModelUtils
    {
        /// <summary>
        /// Turns a service's results into UI results. A result whose target is a UI model keeps
        /// it; any other is laid on the context's open record, and counts as a conversion issue.
        /// </summary>
        /// <summary>Puts the transaction in the given currency at the given exchange rate.</summary>
        /// <summary>Puts the transaction in the company file's own currency.</summary>
        public static void SetCurrency(IUIForeignCurrencyTransaction transaction)
        {
            transaction.SetCurrency(null, null, 1m);
        }

        public static void SetCurrency(IUIForeignCurrencyTransaction transaction, int? currencyId, string currencyCode, decimal? exchangeRate)
        {
            transaction.SetCurrency(currencyId, currencyCode, exchangeRate ?? 1m);
        }

        public static void SetCurrency(IUIForeignCurrencyTransaction transaction, int currencyId, string currencyCode, decimal exchangeRate)
        {
            transaction.SetCurrency(currencyId, currencyCode, exchangeRate);
        }

        /// <summary>The currency row of that code, or null when the file has none.</summary>
        public static ICurrencyLookup GetCurrencyLookupByCode(IUIContext context, string code)
        {
            return context.CreateService<IPresentationLookupService>(false).GetAllLookups(SetType.Currency).OfType<ICurrencyLookup>().FirstOrDefault(c => c.Code == code);
        }

        public static IEnumerable<IUIValidationResult> ConvertIResultToUIResult(IEnumerable<IValidationResult> allResults, IUIContext context, out bool conversionIssue)
        {
            conversionIssue = false;
            var converted = new List<IUIValidationResult>();
            foreach (var result in allResults ?? Enumerable.Empty<IValidationResult>())
            {
                var target = result.Target as IUIValidatable;
                if (target == null)
                {
                    conversionIssue = true;
                    target = UnboundTarget.Instance;
                }
                converted.Add(new UIValidationResult(target, result.PropertyName, result.Severity, result.Message, result.Code));
            }
            return converted;
        }

        /// <summary>Stands for the object of a result that names no UI model.</summary>
        private sealed class UnboundTarget : IUIValidatable
        {
            public static readonly UnboundTarget Instance = new UnboundTarget();

            public IEnumerable<IUIValidationResult> ValidationResults() => Enumerable.Empty<IUIValidationResult>();

            public IEnumerable<IUIValidationResult> ValidationResults(IEnumerable<string> propertyNames, bool includeLocal) => Enumerable.Empty<IUIValidationResult>();
        }

        /// <summary>A copy of the record made through its stored form, in the target; false, with the target as it was, when there is no record.</summary>
        public static bool TryToClone<T>(T source, ref T target) where T : class
        {
            if (source == null)
            {
                return false;
            }
            var settings = new Newtonsoft.Json.JsonSerializerSettings { TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto };
            target = (T)Newtonsoft.Json.JsonConvert.DeserializeObject(Newtonsoft.Json.JsonConvert.SerializeObject(source, source.GetType(), settings), source.GetType(), settings);
            return true;
        }
    }
}

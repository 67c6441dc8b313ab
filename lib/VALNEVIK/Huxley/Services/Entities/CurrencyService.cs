/*
 * Keeps currency records, checking their code and manual exchange rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Stores currency records in the company file.</summary>
    public class CurrencyService : StoreService<ICurrency, Currency>, ICurrencyService, IIntCurrencyService
    {
        public CurrencyService(CompanyFileDatabase database) : base(database)
        {
        }

        protected override IEnumerable<IValidationResult> Validate(ICurrency item)
        {
            // Codes that differ only in case under the current culture count as the same, so "usd"
            // clashes with "USD". The currency's own Id is left out, so re-saving it passes.
            if (string.IsNullOrWhiteSpace(item.Code))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Code), "The currency code is required.");
            }
            else if (Records.Any(r => r.Id != item.Id && string.Equals(r.Code, item.Code, StringComparison.CurrentCultureIgnoreCase)))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Code), "This currency code is used already.");
            }
            // This is checked apart from the code, so one currency can report both errors; zero
            // and negative rates fail.
            if (item.ManualExchangeRate <= 0)
            {
                yield return new ValidationResult(Severity.Error, nameof(item.ManualExchangeRate), "The exchange rate must be more than zero.");
            }
        }
    }
}

/*
 * Combines two tax codes of the same type into the primary. CombineTaxCodes throws every error
 * Check finds. It then re-points every stored reference to the secondary by property name, deletes
 * it and saves once; no amounts are merged. Validate runs the same Check for the screen.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Combine;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Framework.TaxCodeHelper;

namespace VALNEVIK.Huxley.Services.Combine
{
    /// <summary>Merges a secondary tax code into a primary one of the same type: every stored record using it (accounts, cards, items, the lines of every transaction, the file's default codes, ...) takes the primary, and it is deleted.</summary>
    public class CombineTaxCodesService : ICombineTaxCodesService
    {
        private readonly CompanyFileDatabase _database;

        public CombineTaxCodesService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public ITaxCodePair GetNewTaxCodePair()
        {
            return new TaxCodePair();
        }

        public ITaxCodePair CombineTaxCodes(ITaxCodePair taxCodePair)
        {
            var errors = Check(taxCodePair).ToList();
            if (errors.Any())
            {
                throw new HuxleyValidationException(errors);
            }
            var taxCodes = _database.Table<TaxCode>();
            // First cannot fail here because Check has proved both codes exist.
            var primary = taxCodes.First(t => t.Id == taxCodePair.PrimaryTaxCode.Id);
            var secondary = taxCodes.First(t => t.Id == taxCodePair.SecondaryTaxCode.Id);
            // Moves references held in properties whose names end in TaxCodeId from the
            // secondary's id to the primary's.
            StoredReferences.Move(_database, new Regex("TaxCodeId$"), secondary.Id, primary.Id);
            // The secondary is removed only after its references have moved.
            taxCodes.Remove(secondary);
            _database.Save();
            // Returns a copy of the saved primary, with no secondary set.
            return new TaxCodePair { PrimaryTaxCode = _database.Copy(primary) };
        }

        public IEnumerable<IValidationResult> Validate(object businessObject, IEnumerable<string> propertyNames)
        {
            var pair = businessObject as ITaxCodePair;
            var names = (propertyNames ?? Enumerable.Empty<string>()).ToList();
            // A non-pair object gives no results. With null or no property names every error is
            // returned, otherwise only those for the named properties.
            return pair == null ? Enumerable.Empty<IValidationResult>() : Check(pair).Where(r => names.Count == 0 || names.Contains(r.PropertyName)).ToList();
        }

        private IEnumerable<IValidationResult> Check(ITaxCodePair pair)
        {
            var taxCodes = _database.Table<TaxCode>();
            // A null tax code in the pair matches nothing, so it counts as not chosen.
            var primary = taxCodes.FirstOrDefault(t => t.Id == pair.PrimaryTaxCode?.Id);
            var secondary = taxCodes.FirstOrDefault(t => t.Id == pair.SecondaryTaxCode?.Id);
            if (primary == null)
            {
                yield return new ValidationResult(Severity.Error, nameof(ITaxCodePair.PrimaryTaxCode), "Choose the tax code to keep.");
            }
            if (secondary == null)
            {
                yield return new ValidationResult(Severity.Error, nameof(ITaxCodePair.SecondaryTaxCode), "Choose the tax code to combine into it.");
            }
            if (primary == null || secondary == null)
            {
                // The remaining rules need both codes.
                yield break;
            }
            if (primary.Id == secondary.Id)
            {
                // This error is filed under PrimaryTaxCode, with the shared tax code message
                // constant as its code. The type check below still runs.
                yield return new ValidationResult(Severity.Error, nameof(ITaxCodePair.PrimaryTaxCode), "A tax code cannot be combined with itself.", TaxCodesValidationMessages.MAIN_TAXCODE_ISALREADY_BEING_COMBINED);
            }
            if (primary.CodeType != secondary.CodeType)
            {
                yield return new ValidationResult(Severity.Error, nameof(ITaxCodePair.SecondaryTaxCode), "Only tax codes of the same type can be combined.");
            }
        }
    }
}

/*
 * Holds the activity statement options as the one record of the BASLinkOptions table.
 * SetBASLinkOptions runs Check and throws on any error before touching the table, then replaces
 * the record with what _database.Copy returns for the options, saves and reads the record back.
 * Validate runs the same Check so that single properties can be checked.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The company's activity statement options, one record of the company file.</summary>
    public class BASLinkOptionsService : IBASLinkOptionsService
    {
        private readonly CompanyFileDatabase _database;

        public BASLinkOptionsService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public bool HasBASLinkOptions()
        {
            return _database.Table<BASLinkOptions>().Any();
        }

        public IBASLinkOptions GetBASLinkOptions()
        {
            return _database.Copy(_database.Table<BASLinkOptions>().FirstOrDefault());
        }

        public IBASLinkOptions GetNewBASLinkOptions()
        {
            return new BASLinkOptions();
        }

        public IBASLinkOptions SetBASLinkOptions(IBASLinkOptions options)
        {
            // Only errors block the save; Check yields nothing else, so any rule it raises throws
            // here and the stored options stay as they were.
            var errors = Check(options).Where(r => r.Severity == Severity.Error).ToList();
            if (errors.Any())
            {
                throw new HuxleyValidationException(errors);
            }
            var table = _database.Table<BASLinkOptions>();
            // Clearing first keeps the table at one record, which GetBASLinkOptions relies on when
            // it takes the first.
            table.Clear();
            table.Add(_database.Copy((BASLinkOptions)options));
            _database.Save();
            return GetBASLinkOptions();
        }

        public IEnumerable<IValidationResult> Validate(object businessObject, IEnumerable<string> propertyNames)
        {
            var options = businessObject as IBASLinkOptions;
            var names = (propertyNames ?? Enumerable.Empty<string>()).ToList();
            // An empty or null list of property names returns every result; otherwise only results
            // for the named properties. Anything that is not IBASLinkOptions gives no results.
            return options == null ? Enumerable.Empty<IValidationResult>() : Check(options).Where(r => names.Count == 0 || names.Contains(r.PropertyName)).ToList();
        }

        /// <summary>The choices that only go with certain others.</summary>
        private static IEnumerable<IValidationResult> Check(IBASLinkOptions options)
        {
            // InstalmentBasePaymentOption2 with any reporting frequency other than Quarterly
            // yields the GSTOption error; both rules can fire for the same options.
            if (options.GSTOption == BASGSTOption.InstalmentBasePaymentOption2 && options.GSTReportingFreq != BASGSTReportinFreq.Quarterly)
            {
                yield return new ValidationResult(Severity.Error, nameof(IBASLinkOptions.GSTOption), "GST instalments are paid only with quarterly GST reporting.");
            }
            if (options.PAYGInstallmentRepFreq == BASPAYGInstallmentRepFreq.Annual && options.GSTReportingFreq != BASGSTReportinFreq.None)
            {
                yield return new ValidationResult(Severity.Error, nameof(IBASLinkOptions.PAYGInstallmentRepFreq), "Annual PAYG instalments go only with no GST reporting.");
            }
        }
    }
}

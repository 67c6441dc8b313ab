/*
 * Keeps recurring templates in a company file database table, one table per template type. All
 * reads every row, and Insert and Update first throw if any check result is an error, then write a
 * row and call Save. Duplicate hands back an unsaved copy whose Id of 0 makes the next Insert give
 * it a new id. Rows pass through database.Copy on the way into the table and on the way back to
 * the caller.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.EventTemplates
{
    /// <summary>
    /// Storing recurring templates: a template keeps the id it is given (its recurring transaction's
    /// action id) or takes the next free one; errors of its checks stop it.
    /// </summary>
    internal static class TemplateStore
    {
        public static List<T> All<T>(CompanyFileDatabase database) where T : class
        {
            return database.Table<T>().Select(database.Copy).ToList();
        }

        public static T Insert<T>(CompanyFileDatabase database, T template, IEnumerable<IValidationResult> results) where T : class, IBusinessObject
        {
            Check(results);
            // Example: an Id of 0, or an Id 5 already in the table, gets NextId; an Id 5 not yet
            // used is kept.
            if (template.Id == 0 || database.Table<T>().Any(t => t.Id == template.Id))
            {
                template.Id = database.NextId<T>();
            }
            database.Table<T>().Add(database.Copy(template));
            database.Save();
            return database.Copy(template);
        }

        public static T Duplicate<T>(CompanyFileDatabase database, T template) where T : class, IBusinessObject
        {
            var copy = database.Copy(template);
            // An Id of 0 is what makes a later Insert call NextId, so the copy never takes the
            // source template's row.
            copy.Id = 0;
            return copy;
        }

        public static T Update<T>(CompanyFileDatabase database, T template, IEnumerable<IValidationResult> results) where T : class, IBusinessObject
        {
            Check(results);
            var table = database.Table<T>();
            // Update never adds a row: an Id that is not found gives FindIndex -1 and throws an
            // "Id" error.
            var index = table.ToList().FindIndex(t => t.Id == template.Id);
            if (index < 0)
            {
                throw new HuxleyValidationException(new[] { new ValidationResult(Severity.Error, "Id", "The template no longer exists.") });
            }
            table[index] = database.Copy(template);
            database.Save();
            return database.Copy(template);
        }

        private static void Check(IEnumerable<IValidationResult> results)
        {
            // The results are listed once, so the exception carries all of them, warnings too;
            // warnings alone never stop a save.
            var list = results.ToList();
            if (list.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyValidationException(list);
            }
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Combine
{
    /// <summary>
    /// The references of every stored record (its stored fields, of its lines and other parts too) to a record combined away: each id field of
    /// the names given (an account's AccountId, ExpenseAccountId, AccountFromId, SellAcctId, ...; a tax code's TaxCodeId,
    /// FreightTaxCodeId, ...) that holds its id is given the kept record's. The same fields tell whether records name a record that is to be deleted.
    /// </summary>
    public static class StoredReferences
    {
        public static void Move(CompanyFileDatabase database, Regex names, int from, int to)
        {
            foreach (var record in database.FindAll<object>())
            {
                Find(record, names, from, (value, property) => property.SetValue(value, to));
            }
        }

        /// <summary>Whether any of the records, or their lines and other parts, holds the id in an id field of the names given.</summary>
        public static bool Name(IEnumerable<object> records, Regex names, int id)
        {
            var named = false;
            foreach (var record in records)
            {
                Find(record, names, id, (value, property) => named = true);
            }
            return named;
        }

        private static void Find(object value, Regex names, int id, Action<object, PropertyInfo> found)
        {
            if (value == null || value is string || value is byte[])
            {
                return;
            }
            if (value is IEnumerable items)
            {
                foreach (var item in items)
                {
                    Find(item, names, id, found);
                }
                return;
            }
            if (value.GetType().Assembly != typeof(CompanyFileDatabase).Assembly)
            {
                return;
            }
            foreach (var property in value.GetType().GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && !p.IsDefined(typeof(JsonIgnoreAttribute), true)))
            {
                if ((property.PropertyType == typeof(int) || property.PropertyType == typeof(int?)) && names.IsMatch(property.Name))
                {
                    if (Equals(property.GetValue(value), id))
                    {
                        found(value, property);
                    }
                }
                else if (!property.PropertyType.IsValueType)
                {
                    Find(property.GetValue(value), names, id, found);
                }
            }
        }
    }
}

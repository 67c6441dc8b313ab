using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Combine
{
    /// <summary>
    /// The references of every stored record (its stored fields, of its lines and other parts too) to a record combined away: each id field of
    /// the names given (an account's AccountId, ExpenseAccountId, AccountFromId, SellAcctId, ...; a tax code's TaxCodeId,
    /// FreightTaxCodeId, ...) that holds its id is given the kept record's.
    /// </summary>
    public static class StoredReferences
    {
        public static void Move(CompanyFileDatabase database, Regex names, int from, int to)
        {
            foreach (var record in database.FindAll<object>())
            {
                Move(record, names, from, to);
            }
        }

        private static void Move(object value, Regex names, int from, int to)
        {
            if (value == null || value is string || value is byte[])
            {
                return;
            }
            if (value is IEnumerable items)
            {
                foreach (var item in items)
                {
                    Move(item, names, from, to);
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
                    if (Equals(property.GetValue(value), from))
                    {
                        property.SetValue(value, to);
                    }
                }
                else if (!property.PropertyType.IsValueType)
                {
                    Move(property.GetValue(value), names, from, to);
                }
            }
        }
    }
}

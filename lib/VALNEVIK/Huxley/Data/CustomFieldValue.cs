/*
 * Holds one custom field's value by index, for both general and card use.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class CustomFieldValue : ICustomFieldValue, ICardCustomFieldValue
    {
        public int Index { get; set; }
        public string Value { get; set; }
    }
}

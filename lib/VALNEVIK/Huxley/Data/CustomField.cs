/*
 * Names a custom field of a given type at an index. An Id of zero marks the field as new.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class CustomField : ICustomField
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public CustomFieldType Type { get; set; }
        public int Index { get; set; }
        public string Name { get; set; }
    }
}

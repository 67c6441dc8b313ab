using System;

namespace VALNEVIK.Huxley.MsOffice.Integration.MailMerge
{
    /// <summary>
    /// Marks a property as a mail merge field: its field name (the property name when none is
    /// given), its display format and the widest text the field takes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MailMergeFieldFormatAttribute : Attribute
    {
        public MailMergeFieldFormatAttribute(int length) : this(null, null, true, length)
        {
        }

        public MailMergeFieldFormatAttribute(string fieldName, int length) : this(fieldName, null, true, length)
        {
        }

        public MailMergeFieldFormatAttribute(string fieldName, string format, bool isText, int length)
        {
            FieldName = fieldName;
            Format = format;
            IsText = isText;
            Length = length;
        }

        public string FieldName { get; }
        public string Format { get; }
        public bool IsText { get; }
        public int Length { get; }
    }
}

using System;

namespace VALNEVIK.Huxley.UI.Framework.Attributes
{
    /// <summary>Names the amount object behind a shown value, so foreign currency handling can find it.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MultiCurrencyAmountMappingAttribute : Attribute
    {
        public MultiCurrencyAmountMappingAttribute(string amountPropertyName)
        {
            AmountPropertyName = amountPropertyName;
        }

        public string AmountPropertyName { get; }
    }
}

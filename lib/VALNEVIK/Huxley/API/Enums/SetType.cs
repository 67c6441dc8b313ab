namespace VALNEVIK.Huxley.API.Enums
{
    public enum SetType
    {
        Account,
        Card,
        Category,
        Comment,
        Currency,
        CustomList,
        EmploymentClassification,
        Location,
        PaymentMethod,
        PayrollCategory,
        PriceLevel,
        ReferralSource,
        ShippingMethod,
        TaxCode,
        User,
    }
}

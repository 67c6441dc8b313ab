namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The kinds of form a company sets a default for.</summary>
    public enum CompanyDefaultFormType
    {
        ProfessionalInvoice,
        ServiceInvoice,
        ProductInvoice,
        ItemsAndHoursInvoice
    }
}

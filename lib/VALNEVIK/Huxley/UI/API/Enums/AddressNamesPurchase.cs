namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>Which address a purchase is sent to: the company's own, or one of the supplier's card addresses.</summary>
    public enum AddressNamesPurchase
    {
        CompanyAddress,
        SupplierAddress1,
        SupplierAddress2,
        SupplierAddress3,
        SupplierAddress4,
        SupplierAddress5
    }
}

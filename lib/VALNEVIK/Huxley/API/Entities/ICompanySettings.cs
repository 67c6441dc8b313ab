namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The settings and preferences of a company file, stored as one record.</summary>
    public interface ICompanySettings
    {
        int? DefaultCustomerPaymentMethodRecordId { get; set; }
        int? DefaultSupplierPaymentMethodRecordId { get; set; }
        int? DefaultCustomerAccountRecordId { get; set; }
        int? DefaultSupplierAccountRecordId { get; set; }
    }
}

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>How an employee's pay slips are delivered.</summary>
    public enum PaySlipDeliveryOptions
    {
        Off,
        Print,
        Email,
        EmailPdf,
        VALNEVIKConnectCustomerPortal,
    }
}

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>How an employee gets their pay slips.</summary>
    public enum PaySlipDeliveryOptions
    {
        Off,
        Print,
        Email,
        EmailPdf,
        VALNEVIKConnectCustomerPortal
    }
}

namespace VALNEVIK.Huxley.API.Enums.OnlinePayments
{
    /// <summary>Whether the business is signed up to pass card surcharges on to customers who pay online.</summary>
    public enum CustomerPaymentSurchargingRegistrationStatus
    {
        NotRegistered,
        Registered,
        Deactivated,
        Active,
        Inactive,
        CustomerPaymentSurchargingEnabled
    }
}

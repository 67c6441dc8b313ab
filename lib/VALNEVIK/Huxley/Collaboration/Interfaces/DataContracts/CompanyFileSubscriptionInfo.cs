using System;

namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>What the online service knows of a company file's subscription.</summary>
    public class CompanyFileSubscriptionInfo
    {
        public SubscriptionUserRole UserRole { get; set; }
        public EntitlementStatus EntitlementStatus { get; set; }
        public int DaysFromGracePeriod { get; set; }
        public Guid DataFileGuid { get; set; }
        public string SerialNumber { get; set; }
    }
}

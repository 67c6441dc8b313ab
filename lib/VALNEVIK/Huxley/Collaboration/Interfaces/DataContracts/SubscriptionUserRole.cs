namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>The signed-in user's role on a company file's online subscription.</summary>
    public enum SubscriptionUserRole
    {
        NonSubscriptionUser,
        CloudAdministrator,
        Admin
    }
}

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>Names an invitation of the online onboarding service, as the signed-in user.</summary>
    public class EmployeeSelfOnboardedInviteContainer
    {
        public string ProfileId { get; set; }
        public int InstanceId { get; set; }
        public string UserToken { get; set; }
        public string UserId { get; set; }
    }
}

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>An invitation for an employee to onboard online, sent as the signed-in user.</summary>
    public interface IEmployeeSelfOnboardingContainer
    {
        string UserToken { get; set; }
        string UserId { get; set; }
        string UserEmail { get; set; }
    }
}

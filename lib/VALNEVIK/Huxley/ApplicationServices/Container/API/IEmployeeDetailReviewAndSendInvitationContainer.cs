namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>An employee's reviewed details and an invitation to finish onboarding online, sent as the signed-in user.</summary>
    public interface IEmployeeDetailReviewAndSendInvitationContainer
    {
        string UserToken { get; set; }
        string UserId { get; set; }
        string UserEmail { get; set; }
    }
}

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>Whether an invitation was cancelled.</summary>
    public interface IOnboardingCancelInviteContainerResult
    {
        bool Success { get; }
    }
}

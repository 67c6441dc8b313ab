namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>What the program does for the user just after signing in.</summary>
    public interface IPostLoginContainer
    {
        bool PromptAssignUserRoles { get; }
    }
}

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>The online account sign-in the user enters.</summary>
    public interface IUICloudSignOn
    {
        string UserName { get; set; }
        string Password { get; set; }
        bool RememberMe { get; set; }
    }
}

namespace VALNEVIK.Huxley.ServiceModel.TokenCache
{
    /// <summary>The sign-ins kept for company files, so they are not asked for again.</summary>
    public interface IAuthenticationCache
    {
        void ClearCompanyFileCache();
    }
}

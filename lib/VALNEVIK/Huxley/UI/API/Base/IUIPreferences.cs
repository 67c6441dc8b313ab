namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>The company's preferences, the user's preferences and the e-mail sender, edited on one screen.</summary>
    public interface IUIPreferences
    {
        IUICompanyPreferences CompanyPreferences { get; }
        IUIUserPreferences UserPreferences { get; }
        IUICompanySendEmailProfile CompanySendEmailProfile { get; }
    }
}

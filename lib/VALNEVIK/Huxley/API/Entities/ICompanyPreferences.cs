namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The company's preferences as the preferences service hands them out.</summary>
    public interface ICompanyPreferences
    {
    }
}

namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>The company preferences a pay is checked against.</summary>
    public interface ICompanyPreferencesProjection
    {
        bool TrackCategories { get; set; }
    }
}

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The settings and preferences of a company file, stored as one record.</summary>
    public interface ICompanySettings
    {
    }
}

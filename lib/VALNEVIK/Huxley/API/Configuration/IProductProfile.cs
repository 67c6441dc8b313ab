namespace VALNEVIK.Huxley.API.Configuration
{
    /// <summary>The country and product a company file is made for.</summary>
    public interface IProductProfile
    {
        ComplianceRegion ComplianceRegion { get; }
        ProductCode ProductCode { get; }
        bool IsEducation { get; }
    }
}

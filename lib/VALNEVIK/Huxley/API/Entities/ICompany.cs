namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The business the company file keeps the books of.</summary>
    public interface ICompany
    {
        string CompanyName { get; }
        string ABN { get; }
    }
}

using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The business the company file keeps the books of.</summary>
    public interface ICompany : IAggregateRoot
    {
        string CompanyName { get; set; }
        string SerialNumber { get; set; }
        string Address { get; set; }
        string ABN { get; set; }
        string Phone { get; set; }
        string Fax { get; set; }
        string Email { get; set; }
    }
}

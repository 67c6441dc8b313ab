using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>An employment classification of employees.</summary>
    public interface IEmploymentClassification : IAggregateRoot
    {
        string Description { get; set; }
    }
}

using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.EasyAdd
{
    /// <summary>Adds a employment classification straight from the text typed into its lookup.</summary>
    public interface IEasyAddEmploymentClassificationService : IServiceBase
    {
        IEmploymentClassification GetNewItem(string description);
        IEmploymentClassification Insert(IEmploymentClassification item);
    }
}

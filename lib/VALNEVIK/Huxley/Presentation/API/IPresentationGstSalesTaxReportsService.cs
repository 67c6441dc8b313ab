using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.Presentation.API
{
    /// <summary>The GST and sales tax reports: checks the options a report is run with.</summary>
    public interface IPresentationGstSalesTaxReportsService : IServiceBase, IValidator
    {
    }
}

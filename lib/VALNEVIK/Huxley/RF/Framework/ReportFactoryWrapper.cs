using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;

namespace VALNEVIK.Huxley.RF.Framework
{
    /// <summary>Runs reports through the report framework's factory.</summary>
    public class ReportFactoryWrapper : IReportFactoryWrapper
    {
        public void RunReport(ReportTypes reportType, RFDataParameterCollection dataParams)
        {
            RFFactory.GetReportsFactory().RunReport(reportType, dataParams ?? new RFDataParameterCollection());
        }
    }
}

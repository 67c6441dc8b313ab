using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;

namespace VALNEVIK.Huxley.RF.API.Reports
{
    public static class ReportsFactoryExtensions
    {
        /// <summary>Runs the report with the given named values.</summary>
        /// <summary>Runs the report; the report window is the framework's own whether or not it is asked to be modal.</summary>
        public static void RunReport(this IReportsFactory factory, ReportTypes reportType, RFDataParameterCollection parameters, bool isModal)
        {
            factory.RunReport(reportType, parameters);
        }

        public static void RunReport(this IReportsFactory factory, ReportTypes reportType, IRFDataParameterCollection parameters)
        {
            var collection = parameters as RFDataParameterCollection;
            if (collection == null)
            {
                collection = new RFDataParameterCollection();
                foreach (var parameter in parameters)
                {
                    collection.Add(parameter.Key, parameter.Value);
                }
            }
            factory.RunReport(reportType, collection);
        }
    }
}

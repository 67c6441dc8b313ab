/*
 * Hands reports to the report framework's factory and acts on the static list of open report
 * windows, which every instance shares.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;

namespace VALNEVIK.Huxley.RF.Framework
{
    /// <summary>Runs reports through the report framework's factory.</summary>
    public class ReportFactoryWrapper : IReportFactoryWrapper
    {
        public void RunReport(ReportTypes reportType, RFDataParameterCollection dataParams)
        {
            // A null parameter collection becomes an empty one before it reaches the factory.
            RFFactory.GetReportsFactory().RunReport(reportType, dataParams ?? new RFDataParameterCollection());
        }

        public int GetCurrentlyOpenedWindowsCount()
        {
            return ReportWindowFactory.OpenWindows.Count;
        }

        public void ShowWindows()
        {
            ReportWindowFactory.OpenWindows.ForEach(w => w.Show());
        }

        public void HideWindows()
        {
            ReportWindowFactory.OpenWindows.ForEach(w => w.Hide());
        }

        public void CloseWindows()
        {
            // Closes over a copy of the list, so the loop still runs if closing a window changes
            // the list.
            ReportWindowFactory.OpenWindows.ToList().ForEach(w => w.Close());
        }
    }
}

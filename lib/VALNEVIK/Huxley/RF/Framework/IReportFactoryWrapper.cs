/*
 * An interface for running a report by type with its data parameters, and for counting, showing,
 * hiding and closing the open report windows.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;

namespace VALNEVIK.Huxley.RF.Framework
{
    /// <summary>Runs a report with its parameters.</summary>
    public interface IReportFactoryWrapper
    {
        void RunReport(ReportTypes reportType, RFDataParameterCollection dataParams);
        int GetCurrentlyOpenedWindowsCount();
        void ShowWindows();
        void HideWindows();
        void CloseWindows();
    }
}

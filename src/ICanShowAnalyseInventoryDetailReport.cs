/*
 * Contract for controllers that hold a command for showing the analyse inventory detail report and
 * handle its drill-down.
 */
using VALNEVIK.Huxley.UI.Controllers.Base.Command;

namespace VALNEVIK.Huxley.UI.Controllers
{
    public interface ICanShowAnalyseInventoryDetailReport
    {
        IShowAnalyseInventoryDetailReportCommand ShowAnalyseInventoryDetailReportCommand { get; set; }
        void AnalyseReportDrillDownInvoked();
    }
}

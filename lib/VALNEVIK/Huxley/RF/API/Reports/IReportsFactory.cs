using System;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;

namespace VALNEVIK.Huxley.RF.API.Reports
{
    /// <summary>Runs reports and shows them to the user.</summary>
    public interface IReportsFactory : IDisposable
    {
        void RunReport(ReportTypes reportType, RFDataParameterCollection parameters);
        void RunReport(ReportTypes reportType, RFDataParameterCollection parameters, bool isModal, bool isDrillDown);
        bool GeneratePdfReport(ReportTypes reportType, RFDataParameterCollection parameters, string filePath);
        /// <summary>The reports offered, as tables ReportGroup (Id, Name), ReportSubGroup (Id, GrpId, Name) and ReportType (subGrpId, ReportType, Name).</summary>
        System.Data.DataSet GetReportTrees();
    }
}

// Stand-in for the report framework (report design and rendering engine), which can't be had here.
// It shows the report's name and the parameters it was asked to run with in a plain window.
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.API.Reports;

namespace VALNEVIK.Huxley.RF.Framework
{
    public static class RFFactory
    {
        public static IReportsFactory GetReportsFactory()
        {
            return new ReportWindowFactory();
        }

        public static FormsFactory GetFormsFactory()
        {
            return new FormsFactory();
        }
    }
}

namespace AR.Common.Reporting.Report
{
}

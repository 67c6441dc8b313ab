namespace AR.Common.Reporting
{
}

/*
 * How often GST is reported; None is the zero default value.
 */
namespace VALNEVIK.Huxley.API.Enums
{
    public enum BASGSTReportinFreq
    {
        None,
        Monthly,
        Quarterly
    }
}

/*
 * Lets a company file name be asked IsCloudFile directly; the answer comes wholly from
 * CompanyFileConstants.
 */
using VALNEVIK.Huxley.Utilities.Context;

namespace VALNEVIK.Huxley.Utilities.Extensions
{
    public static class CompanyFileNameExtensions
    {
        public static bool IsCloudFile(this string companyFileName)
        {
            return CompanyFileConstants.IsCloudFile(companyFileName);
        }
    }
}

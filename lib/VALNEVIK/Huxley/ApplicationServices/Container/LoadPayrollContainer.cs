/*
 * Carries a single PayrollSetupStatus value, which defaults to the enum's zero value.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class LoadPayrollContainer : ILoadPayrollContainer
    {
        public PayrollSetupStatus PayrollSetupStatus { get; set; }
    }
}

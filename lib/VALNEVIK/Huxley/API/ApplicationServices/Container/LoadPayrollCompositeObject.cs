using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    /// <summary>The payroll container as the service hands it over.</summary>
    public class LoadPayrollCompositeObject
    {
        public LoadPayrollCompositeObject(ILoadPayrollContainer objectContainer)
        {
            ObjectContainer = objectContainer;
        }

        public ILoadPayrollContainer ObjectContainer { get; }
    }
}

/*
 * Exposes the product profile's region and product code to the UI, and works out whether payroll
 * is included from the product code.
 */
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Common
{
    public class UIProductProfile : IUIProductProfile
    {
        private readonly IProductProfile _productProfile;

        /// <summary>
        /// The profile is kept as given and read on every access, so a null profile fails only when
        /// a property is read.
        /// </summary>
        public UIProductProfile(IProductProfile productProfile)
        {
            _productProfile = productProfile;
        }

        public ComplianceRegion ComplianceRegion => _productProfile.ComplianceRegion;

        public ProductCode ProductCode => _productProfile.ProductCode;

        public bool HasPayroll => ProductCode.IncludesPayroll();
    }
}

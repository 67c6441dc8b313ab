/*
 * A product profile made of a compliance region, a product code and an education flag. All three
 * are set once by the constructor and can only be read after that.
 */
namespace VALNEVIK.Huxley.API.Configuration
{
    public class ProductProfile : IProductProfile
    {
        public ProductProfile(ComplianceRegion complianceRegion, ProductCode productCode, bool isEducation)
        {
            ComplianceRegion = complianceRegion;
            ProductCode = productCode;
            IsEducation = isEducation;
        }

        public ComplianceRegion ComplianceRegion { get; }

        public ProductCode ProductCode { get; }

        public bool IsEducation { get; }
    }
}

namespace VALNEVIK.Huxley.UI.Controllers.EasySetupAssistants
{
    using VALNEVIK.Huxley.API.Configuration;
    using VALNEVIK.Huxley.UI.Controllers.Base;
    using VALNEVIK.Huxley.UI.Utilities;

    /// <summary>
    /// The easy setup assistants centre controller.
    /// </summary>
    public class EasySetupAssistantsCentreController : BaseController
    {
        /// <summary>
        /// Gets a value indicating whether [show payroll].
        /// </summary>
        public bool ShowPayroll
        {
            // Payroll assistants need Australian compliance and one of the two editions that
            // include payroll.
            get
            {
                return this.ProductProfile.ComplianceRegion == ComplianceRegion.AU
                          && (this.ProductCode == ProductCode.Plus
                             || this.ProductCode == ProductCode.Premier);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [show purchase].
        /// </summary>
        public bool ShowPurchase
        {
            // Purchase assistants show for the three listed editions, whatever the region.
            get
            {
                return this.ProductCode == ProductCode.Plus
                           || this.ProductCode == ProductCode.Premier
                           || this.ProductCode == ProductCode.Standard;
            }
        }

        /// <summary>
        /// Gets the product name.
        /// </summary>
        /// <value>
        /// The product name.
        /// </value>
        public string ProductName
        {
            get
            {
                // The name is localised through the product profile, so it can change with the
                // region.
                return this.ProductCode.GetLocalisedText(this.ProductProfile);
            }
        }
    }
}

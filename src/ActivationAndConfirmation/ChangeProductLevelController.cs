/*
 * Applies a newly selected product level to the licence of a company file that has not been
 * activated yet. The licence service is obtained once, after the controller finishes initialising,
 * and ApplyNewProductLevelForUnActivatedCompanyFile passes DataRecord.SelectedProductLevel to it.
 */
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Services.CompanyFile;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation;

namespace VALNEVIK.Huxley.UI.Controllers.ActivationAndConfirmation
{
    public class ChangeProductLevelController : BaseControllerBusinessObject<ChangeProductLevel, UIChangeProductLevel>
    {
        private ILicenceService _licenceService;

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            // Set here, so calling ApplyNewProductLevelForUnActivatedCompanyFile before
            // initialisation finds the field null.
            _licenceService = Context.CreateService<ILicenceService>();
        }
        
        public void ApplyNewProductLevelForUnActivatedCompanyFile()
        {
            _licenceService.UpdateLicence(DataRecord.SelectedProductLevel);
        }
    }
}

/*
 * Exposes the load-saved-pay-run parameters handed to this view as its first entity parameter,
 * reading them lazily and caching them.
 */
using VALNEVIK.Huxley.API.Security;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using System.Linq;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    // ReSharper disable once InconsistentNaming
    public class LoadSavedPayRunController : BaseController
    {
        private LoadSavedPayRunParams _payRunParams;

        public LoadSavedPayRunParams PayRunParams
        {
            get
            {
                // The value is cached only once it is found. If there are no parameters, or the
                // first one is not a LoadSavedPayRunParams, this returns null and tries again on
                // the next read.
                if (_payRunParams == null)
                {
                    if (EntInfo.Parameters != null && EntInfo.Parameters.Any())
                    {
                        _payRunParams = EntInfo.Parameters[0] as LoadSavedPayRunParams;
                    }
                }
                return _payRunParams;
            }
        }
    }
}

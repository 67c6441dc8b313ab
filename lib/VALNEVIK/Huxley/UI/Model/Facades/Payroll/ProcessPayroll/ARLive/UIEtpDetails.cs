/*
 * Wrapper over IEtpDetails exposing the benefit type and an optional code. Each setter writes
 * through and then notifies under the property's own name.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    public class UIEtpDetails : UIObject<IEtpDetails>
    {
        /// <summary>
        /// The parameterless constructor wraps a new EtpDetails, so a fresh instance always has an
        /// object to write to.
        /// </summary>
        public UIEtpDetails() : base(new EtpDetails())
        {
        }

        public UIEtpDetails(IEtpDetails etpDetails) : base(etpDetails)
        {
        }

        public EtpBenefitType BenefitType
        {
            get { return BusinessObject.BenefitType; }
            set { BusinessObject.BenefitType = value; OnPropertyChanged(nameof(BenefitType)); }
        }

        public EtpCodeType? EtpCode
        {
            get { return BusinessObject.EtpCode; }
            // A null code is stored and returned as is.
            set { BusinessObject.EtpCode = value; OnPropertyChanged(nameof(EtpCode)); }
        }
    }
}

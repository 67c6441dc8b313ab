using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.TaxCodes
{
    public class UITaxCode : UIEntity<ITaxCode>
    {
        public UITaxCode()
        {
        }

        public UITaxCode(ITaxCode businessObject) : base(businessObject)
        {
        }

        /// <summary>Whether a new code has had the screen's defaults put in.</summary>
        public bool HasAppliedDefaults { get; set; }

        public string Code
        {
            get { return BusinessObject.Code; }
            set
            {
                BusinessObject.Code = value;
                OnPropertyChanged(nameof(Code));
            }
        }

        public string Description
        {
            get { return BusinessObject.Description; }
            set
            {
                BusinessObject.Description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        public decimal Rate
        {
            get { return BusinessObject.Rate; }
            set
            {
                BusinessObject.Rate = value;
                OnPropertyChanged(nameof(Rate));
            }
        }

        public TaxCodeType CodeType
        {
            get { return BusinessObject.CodeType; }
            set
            {
                BusinessObject.CodeType = value;
                OnPropertyChanged(nameof(CodeType));
            }
        }

        public int? LinkedCardId
        {
            get { return BusinessObject.LinkedCardId; }
            set
            {
                BusinessObject.LinkedCardId = value;
                OnPropertyChanged(nameof(LinkedCardId));
            }
        }

        public int? CollectedAccountId
        {
            get { return BusinessObject.CollectedAccountId; }
            set
            {
                BusinessObject.CollectedAccountId = value;
                OnPropertyChanged(nameof(CollectedAccountId));
            }
        }

        public int? PaidAccountId
        {
            get { return BusinessObject.PaidAccountId; }
            set
            {
                BusinessObject.PaidAccountId = value;
                OnPropertyChanged(nameof(PaidAccountId));
            }
        }
    }
}

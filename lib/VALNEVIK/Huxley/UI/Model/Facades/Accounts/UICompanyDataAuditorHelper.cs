using System;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    /// <summary>The auditor's date range; it is kept in the session store, not in the company file, so the model is its own record.</summary>
    public class UICompanyDataAuditorHelper : UIObject<IUICompanyDataAuditorHelper>, IUICompanyDataAuditorHelper
    {
        private DateTime _fromDate;
        private DateTime _toDate;

        public UICompanyDataAuditorHelper()
        {
            BusinessObject = this;
        }

        public DateTime FromDate
        {
            get { return _fromDate; }
            set { _fromDate = value; OnPropertyChanged(nameof(FromDate)); }
        }

        public DateTime ToDate
        {
            get { return _toDate; }
            set { _toDate = value; OnPropertyChanged(nameof(ToDate)); }
        }
    }
}

/*
 * Wraps an employee super fund summary so it can be shown as a checkable list row and used as mail
 * merge data. Employee and company fields read through to the business object. CompanyName caches
 * its first read and can be overridden by assignment. The merge fields named for super funds come
 * from a default fund assigned through DefaultSuperFund, not from the summary's own SuperFund
 * properties, and they are empty until that fund is set.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.MsOffice.Integration.MailMerge;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.FacadeModel
{
    public class UIEmployeeSuperFundSummary : UIObject<IEmployeeSuperFundSummary>, IUICheckable, IMailMergeData
    {
        private string _companyName;
        /// <summary>
        /// Null until DefaultSuperFund is assigned, which makes the four DefaultSuperFund fields
        /// return empty strings.
        /// </summary>
        private UISuperannuationFund _defaultSuperFund;

        #region Constructor
        public UIEmployeeSuperFundSummary(IEmployeeSuperFundSummary cat)
            : base(cat)
        {
        }
        #endregion Constructor

        #region Employee Properties
        public int Id { get { return BusinessObject.Id; } }

        [MailMergeFieldFormat("Name", 50)]
        public string EmployeeName { get { return BusinessObject.EmployeeName; } }

        [MailMergeFieldFormat("X", 15)]
        public string CardId { get { return BusinessObject.CardId; } }

        [MailMergeFieldFormat("TFN", 20)]
        public string TFN { get { return BusinessObject.TFN; } }
        #endregion Employee Properties

        #region Company Properties
        [MailMergeFieldFormat("Company", 40)]
        public string CompanyName
        {
            get
            {
                // The ?? caches the first value read. If the business object returns null, nothing
                // is cached and the next get reads it again. Assigning null through the setter
                // also makes the next get read the business object.
                return _companyName ?? (_companyName = BusinessObject.CompanyName);
            }
            set
            {
                _companyName = value;
            }
        }

        [MailMergeFieldFormat("ABN", 20)]
        public string ABN { get { return BusinessObject.ABN; } }

        #endregion Company Properties

        #region Super Fund Properties
        /// <summary>
        /// SuperFundId is nullable on the business object; GetValueOrDefault turns a missing fund
        /// into 0.
        /// </summary>
        public int SuperFundId { get { return BusinessObject.SuperFundId.GetValueOrDefault(); } }

        /// <summary>
        /// These four summary fund properties carry no merge attributes. The merge fields
        /// "SuperFundNo", "SuperContactPhone" and "SuperFundWWW" are filled from the default fund
        /// below.
        /// </summary>
        public string SuperFundName { get { return BusinessObject.SuperFundName; } }

        public string SuperFundNum { get { return BusinessObject.SuperFundNum; } }

        public string SuperFundContactPhone { get { return BusinessObject.SuperFundContactPhone; } }

        public string SuperFundWWW { get { return BusinessObject.SuperFundWWW; } }

        public ISuperannuationFund DefaultSuperFund { set { _defaultSuperFund = BuildUIObject<ISuperannuationFund, UISuperannuationFund>(value); } }

        [MailMergeFieldFormat("DefaultSuper", 50)]
        public string DefaultSuperFundName { get { return _defaultSuperFund != null ? _defaultSuperFund.Description : string.Empty; } }

        /// <summary>
        /// The value is derived from the fund's SuperProductId through GetUSI, not from a
        /// membership number.
        /// </summary>
        [MailMergeFieldFormat("SuperFundNo", 20)]
        public string DefaultSuperFundNum { get { return _defaultSuperFund != null ? GetUSI(_defaultSuperFund.SuperProductId) : string.Empty; } }

        [MailMergeFieldFormat("SuperContactPhone", 20)]
        public string DefaultSuperFundContactPhone { get { return _defaultSuperFund != null ? _defaultSuperFund.ContactPhoneNumber : string.Empty; } }

        [MailMergeFieldFormat("SuperFundWWW", 50)]
        public string DefaultSuperFundWWW { get { return _defaultSuperFund != null ? _defaultSuperFund.Website : string.Empty; } }
        #endregion Super Fund Properties

        #region IUICheckable
        public bool Checked { get; set; }

        public bool ReadOnly { get; set; }
        #endregion IUICheckable

        #region Helper Methods
        /// <summary>
        /// Passes the product id and the '/' delimiter to
        /// StringUtility.GetEndOfStringAfterDelimiter and returns its result unchanged.
        /// </summary>
        private string GetUSI(string superProductId)
        {
            return StringUtility.GetEndOfStringAfterDelimiter(superProductId, '/');
        }
        #endregion Helper Methods
    }
}

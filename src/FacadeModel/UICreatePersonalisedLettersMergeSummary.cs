/*
 * Presents a personalised-letters card summary as mail merge data. Each attributed property reads
 * straight through to the wrapped business object, and its attribute supplies a merge field name
 * where one is given, plus a number. The super fund fields come from a separate fund object that
 * callers assign through the write-only SuperFund property. Until a fund is assigned, those four
 * fields yield empty strings.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.MsOffice.Integration.MailMerge;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.FacadeModel
{
    public class UICreatePersonalisedLettersMergeSummary : UIObject<IPersonalisedLettersCardMergeSummary>, IMailMergeData
    {
        /// <summary>
        /// Set only through SuperFund and null until then. The four Super fields test it before
        /// reading, so an unassigned fund gives empty strings instead of a null dereference.
        /// </summary>
        private UISuperannuationFund _defaultSuperFund;
        

        #region Constructor
        public UICreatePersonalisedLettersMergeSummary( IPersonalisedLettersCardMergeSummary summary )
            : base(summary)
        {
        }
        #endregion Constructor

        #region Mail Merge properties

        /// <summary>
        /// Id, Type and StringType carry no MailMergeFieldFormat attribute, unlike the properties
        /// that follow.
        /// </summary>
        public int Id { get { return BusinessObject.Id; } }

        [MailMergeFieldFormat("Company", 50)]
        public string Company { get { return BusinessObject.Company; } }

        [MailMergeFieldFormat("CPhone", 20)]
        public string CompanyPhone { get { return BusinessObject.CompanyPhone; } }

        [MailMergeFieldFormat("CID", 10)]
        public string CompanyId { get { return BusinessObject.CompanyId; } }

        [MailMergeFieldFormat("CAdd1", 50)]
        public string CompanyAdd1 { get { return BusinessObject.CompanyAdd1; } }

        [MailMergeFieldFormat("CAdd2", 20)]
        public string CompanyAdd2 { get { return BusinessObject.CompanyAdd2; } }

        [MailMergeFieldFormat("CAdd3", 20)]
        public string CompanyAdd3 { get { return BusinessObject.CompanyAdd3; } }

        [MailMergeFieldFormat("CAdd4", 20)]
        public string CompanyAdd4 { get { return BusinessObject.CompanyAdd4; } }

        [MailMergeFieldFormat("Name", 40)]
        public string CardName { get { return BusinessObject.CardName; } }

        [MailMergeFieldFormat("Add1", 50)]
        public string Address1 { get { return BusinessObject.Address1; } }

        [MailMergeFieldFormat("Add2", 20)]
        public string Address2 { get { return BusinessObject.Address2; } }

        [MailMergeFieldFormat("Add3", 20)]
        public string Address3 { get { return BusinessObject.Address3; } }

        [MailMergeFieldFormat("Add4", 20)]
        public string Address4 { get { return BusinessObject.Address4; } }

        [MailMergeFieldFormat("Add5", 20)]
        public string Address5 { get { return BusinessObject.Address5; } }

        /// <summary>
        /// This attribute and the others below that pass only a number name no merge field
        /// explicitly, unlike the named ones above.
        /// </summary>
        [MailMergeFieldFormat(20)]
        public string City1 { get { return BusinessObject.City1; } }

        [MailMergeFieldFormat(10)]
        public string State1 { get { return BusinessObject.State1; } }

        [MailMergeFieldFormat(10)]
        public string Post1 { get { return BusinessObject.Post1; } }

        [MailMergeFieldFormat("SAdd1", 50)]
        public string ShippingAddress1 { get { return BusinessObject.ShippingAddress1; } }

        [MailMergeFieldFormat("SAdd2", 20)]
        public string ShippingAddress2 { get { return BusinessObject.ShippingAddress2; } }

        [MailMergeFieldFormat("SAdd3", 20)]
        public string ShippingAddress3 { get { return BusinessObject.ShippingAddress3; } }

        [MailMergeFieldFormat("SAdd4", 20)]
        public string ShippingAddress4 { get { return BusinessObject.ShippingAddress4; } }

        [MailMergeFieldFormat("SAdd5", 20)]
        public string ShippingAddress5 { get { return BusinessObject.ShippingAddress5; } }

        [MailMergeFieldFormat(20)]
        public string City2 { get { return BusinessObject.City2; } }

        [MailMergeFieldFormat(20)]
        public string State2 { get { return BusinessObject.State2; } }

        [MailMergeFieldFormat(20)]
        public string Post2 { get { return BusinessObject.Post2; } }

        [MailMergeFieldFormat(20)]
        public string Phone1 { get { return BusinessObject.Phone1; } }

        [MailMergeFieldFormat(20)]
        public string Phone2 { get { return BusinessObject.Phone2; } }

        [MailMergeFieldFormat(20)]
        public string Fax { get { return BusinessObject.Fax; } }

        [MailMergeFieldFormat(20)]
        public string Salutation { get { return BusinessObject.Salutation; } }

        [MailMergeFieldFormat(20)]
        public string Contact { get { return BusinessObject.Contact; } }

        /// <summary>
        /// "C2" is the standard .NET currency format string with two decimals, so read that way a
        /// balance of 1234.5 shows as the culture's currency with two places, such as 1,234.50 with
        /// a symbol.
        /// </summary>
        [MailMergeFieldFormat("Balance", "C2", false, 20)]
        public decimal CurrentBalance { get { return BusinessObject.Balance; } }

        [MailMergeFieldFormat("Overdue", "C2", false, 20)]
        public decimal Overdue { get { return BusinessObject.Overdue; } }

        /// <summary>
        /// The card identifier goes into the field named "X".
        /// </summary>
        [MailMergeFieldFormat("X", 15)]
        public string CardIdentifier { get { return BusinessObject.CardIdentifier; } }

        [MailMergeFieldFormat("TFN", 11)]
        public string TaxFileNumber { get { return BusinessObject.TaxFileNumber; } }

        [MailMergeFieldFormat("ABN", 20)]
        public string CompanyABN { get { return BusinessObject.CompanyABN; } }

        public CardType Type { get { return BusinessObject.Type; } }

        /// <summary>
        /// Localised through the context's product profile, so the same CardType can read
        /// differently under different profiles.
        /// </summary>
        public string StringType { get { return Type.GetLocalisedText(Context.ProductProfile); } }

        /// <summary>
        /// Write-only; each assignment wraps the fund in a new UISuperannuationFund through
        /// BuildUIObject. The fund reaches the merge only through the four properties below.
        /// </summary>
        public ISuperannuationFund SuperFund { set { _defaultSuperFund = BuildUIObject<ISuperannuationFund, UISuperannuationFund>(value); } }

        /// <summary>
        /// Gives an empty string when no fund is assigned. The three fields after it repeat the
        /// same check.
        /// </summary>
        [MailMergeFieldFormat(255)]
        public string DefaultSuper { get { return _defaultSuperFund != null ? _defaultSuperFund.Description : string.Empty; } }

        /// <summary>
        /// Uses the fund's employer membership number as it stands, with no trimming.
        /// </summary>
        [MailMergeFieldFormat(255)]
        public string SuperFundNo { get { return _defaultSuperFund != null ? _defaultSuperFund.EmployerMembershipNumber : string.Empty; } }

        [MailMergeFieldFormat(255)]
        public string SuperContactPhone { get { return _defaultSuperFund != null ? _defaultSuperFund.ContactPhoneNumber : string.Empty; } }

        [MailMergeFieldFormat(255)]
        public string SuperFundWWW { get { return _defaultSuperFund != null ? _defaultSuperFund.Website : string.Empty; } }


        #endregion Mail Merge properties
    }
}

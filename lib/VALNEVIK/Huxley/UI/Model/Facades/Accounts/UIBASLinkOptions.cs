/*
 * Lets a screen edit the company's GST and PAYG reporting settings held on the wrapped options
 * object. Every setter writes the value straight to the object, then raises a change named after
 * the property so bindings on that property refresh. There is no equality check, so assigning the
 * same value raises the change again. No value is checked against the others.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    /// <summary>The company's activity statement options.</summary>
    public class UIBASLinkOptions : UIObject<IBASLinkOptions>
    {
        public UIBASLinkOptions()
        {
        }

        public UIBASLinkOptions(IBASLinkOptions options) : base(options)
        {
        }

        public BASGSTReportinFreq GSTReportingFreq
        {
            get { return BusinessObject.GSTReportingFreq; }
            set { BusinessObject.GSTReportingFreq = value; OnPropertyChanged(nameof(GSTReportingFreq)); }
        }

        /// <summary>
        /// GST and PAYG instalments each keep their own accounting basis, though both use
        /// BASAccountingBasis; changing one leaves the other as it was.
        /// </summary>
        public BASAccountingBasis GSTAccountingBasis
        {
            get { return BusinessObject.GSTAccountingBasis; }
            set { BusinessObject.GSTAccountingBasis = value; OnPropertyChanged(nameof(GSTAccountingBasis)); }
        }

        public BASGSTOption GSTOption
        {
            get { return BusinessObject.GSTOption; }
            set { BusinessObject.GSTOption = value; OnPropertyChanged(nameof(GSTOption)); }
        }

        public BASCalcMethod GSTCalcMethod
        {
            get { return BusinessObject.GSTCalcMethod; }
            set { BusinessObject.GSTCalcMethod = value; OnPropertyChanged(nameof(GSTCalcMethod)); }
        }

        /// <summary>
        /// PAYG instalment reporting frequency and PAYG withholding frequency are separate settings
        /// with separate enum types.
        /// </summary>
        public BASPAYGInstallmentRepFreq PAYGInstallmentRepFreq
        {
            get { return BusinessObject.PAYGInstallmentRepFreq; }
            set { BusinessObject.PAYGInstallmentRepFreq = value; OnPropertyChanged(nameof(PAYGInstallmentRepFreq)); }
        }

        public BASAccountingBasis PAYGInstalmentAccountingBasis
        {
            get { return BusinessObject.PAYGInstalmentAccountingBasis; }
            set { BusinessObject.PAYGInstalmentAccountingBasis = value; OnPropertyChanged(nameof(PAYGInstalmentAccountingBasis)); }
        }

        public BASPAYGInstalmentOption PAYGInstalmentOption
        {
            get { return BusinessObject.PAYGInstalmentOption; }
            set { BusinessObject.PAYGInstalmentOption = value; OnPropertyChanged(nameof(PAYGInstalmentOption)); }
        }

        public BASPAYGWithholdingFreq PAYGWithholdingFreq
        {
            get { return BusinessObject.PAYGWithholdingFreq; }
            set { BusinessObject.PAYGWithholdingFreq = value; OnPropertyChanged(nameof(PAYGWithholdingFreq)); }
        }

        public bool IsSimplifiedAccountingMethod
        {
            get { return BusinessObject.IsSimplifiedAccountingMethod; }
            set { BusinessObject.IsSimplifiedAccountingMethod = value; OnPropertyChanged(nameof(IsSimplifiedAccountingMethod)); }
        }

        /// <summary>
        /// Writes the FBT flag only; no other option changes with it.
        /// </summary>
        public bool HasFBTObligations
        {
            get { return BusinessObject.HasFBTObligations; }
            set { BusinessObject.HasFBTObligations = value; OnPropertyChanged(nameof(HasFBTObligations)); }
        }
    }
}

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    using System.Collections.Generic;
    using System.Linq;

    using VALNEVIK.Huxley.API.Enums.Payroll;
    using VALNEVIK.Huxley.API.Services.PayrollAU;
    using VALNEVIK.Huxley.API.ValueObjects;
    using VALNEVIK.Huxley.UI.API;
    using VALNEVIK.Huxley.UI.Controllers.Base;
    using VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll;
    using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;
    using VALNEVIK.Huxley.UI.Resources;
    using VALNEVIK.Huxley.UI.Utilities;
    using VALNEVIK.Huxley.Utilities.General;
    using VALNEVIK.Huxley.API.Entities;
    using VALNEVIK.Huxley.API.Entities.PayrollAU;
    using System;

    /// <summary>
    /// Controller for ETP Benefit Type form
    /// </summary>
    public class ETPBenefitTypeController : BaseControllerBusinessObject<IEtpDetails, UIEtpDetails>
    {
        #region [Private Members]

        /// <summary>
        /// ETP details backing field
        /// </summary>
        private UIEtpDetails _etpInformation;

        /// <summary>
        /// Mapping of EtpBenefitType to EtpCodeType
        /// Used to verify an tax (if any) has been selected before saving
        /// </summary>
        private static readonly Dictionary<EtpBenefitType, EtpCodeType[]> EtpBenefitTypeCodesMap =
           new Dictionary<EtpBenefitType, EtpCodeType[]>
               {
                   {
                       EtpBenefitType.ArmsLengthTermination,
                       new[] { EtpCodeType.P, EtpCodeType.Q, EtpCodeType.R, EtpCodeType.S }
                   },
                   { EtpBenefitType.CashOut, new[] { EtpCodeType.T } },
                   {
                       EtpBenefitType.GenuineRedundancy,
                       new[] { EtpCodeType.D, EtpCodeType.E, EtpCodeType.F, EtpCodeType.G }
                   },
                   {
                       EtpBenefitType.InvalidityOrEarlyRetirementScheme,
                       new[] { EtpCodeType.H, EtpCodeType.I, EtpCodeType.J, EtpCodeType.K }
                   }
               };

        /// <summary>
        /// Text to display for each EtpCodeType
        /// </summary>
        private static readonly Dictionary<EtpCodeType, string> EtpCodeTextMap =
            new Dictionary<EtpCodeType, string>
                {
                    // ArmsLengthTermination
                    { EtpCodeType.P, EtpCodeType.P + " - " + Languages.EtpCodeType_P },
                    { EtpCodeType.Q, EtpCodeType.Q + " - " + Languages.EtpCodeType_Q },
                    { EtpCodeType.R, EtpCodeType.R + " - " + Languages.EtpCodeType_R },
                    { EtpCodeType.S, EtpCodeType.S + " - " + Languages.EtpCodeType_S_Without_DecimalPlaces },
                    // CashOut
                    { EtpCodeType.T, EtpCodeType.T + " - " + Languages.EtpCodeType_T },
                    // GenuineRedundancy
                    { EtpCodeType.D, EtpCodeType.D + " - " + Languages.EtpCodeType_D },
                    { EtpCodeType.E, EtpCodeType.E + " - " + Languages.EtpCodeType_E },
                    { EtpCodeType.F, EtpCodeType.F + " - " + Languages.EtpCodeType_F },
                    { EtpCodeType.G, EtpCodeType.G + " - " + Languages.EtpCodeType_G_Without_DecimalPlaces },
                    // InvalidityOrEarlyRetirementScheme
                    { EtpCodeType.H, EtpCodeType.H + " - " + Languages.EtpCodeType_H },
                    { EtpCodeType.I, EtpCodeType.I + " - " + Languages.EtpCodeType_I },
                    { EtpCodeType.J, EtpCodeType.J + " - " + Languages.EtpCodeType_J },
                    {
                        EtpCodeType.K,
                        EtpCodeType.K + " - " + Languages.EtpCodeType_K_Without_DecimalPlaces
                    }
                };

        /// <summary>
        /// Employee payroll details backing field
        /// </summary>
        private UIEmployeePayrollDetails _employeePayrollDetailsEPS;
        #endregion [Private Members]

        #region [Public Members]
        /// <summary>
        /// ETP Information
        /// </summary>
        public UIEtpDetails EtpInformation
        {
            get
            {
                // Loaded lazily, so the service is called only once per controller. Later reads
                // return the same instance, including any edits made to it.
                if (_etpInformation == null)
                {
                    var etpSummaryService = Context.CreateService<IIntEmployeePaymentSummaryService>(false);
                    _etpInformation = ConstructUIModel<IEtpDetails, UIEtpDetails>(etpSummaryService.GetNewEtpInformation());
                }

                return _etpInformation;
            }
        }

        /// <summary>
        /// Get a list of key value pair, which:
        /// * Key = EtpBenefit type (an enum member) to bind the drop down to
        /// * Value = localised text of the benefit type
        /// </summary>
        /// <returns>List of key/value pair</returns>
        public List<KeyValuePair<EtpBenefitType, string>> GetEtpBenefitTypeList()
        {
            // The order of this list sets the order in the dropdown. Its entries are the same four
            // keys as EtpBenefitTypeCodesMap, so a type added there should be added here too. Text
            // is localised for the current ProductProfile.
            return new List<KeyValuePair<EtpBenefitType, string>>
                       {
                           new KeyValuePair<EtpBenefitType, string>(
                               EtpBenefitType.ArmsLengthTermination,
                               EtpBenefitType.ArmsLengthTermination.GetLocalisedText(ProductProfile)),
                           new KeyValuePair<EtpBenefitType, string>(
                               EtpBenefitType.CashOut,
                               EtpBenefitType.CashOut.GetLocalisedText(ProductProfile)),
                           new KeyValuePair<EtpBenefitType, string>(
                               EtpBenefitType.GenuineRedundancy,
                               EtpBenefitType.GenuineRedundancy.GetLocalisedText(ProductProfile)),
                           new KeyValuePair<EtpBenefitType, string>(
                               EtpBenefitType.InvalidityOrEarlyRetirementScheme,
                               EtpBenefitType.InvalidityOrEarlyRetirementScheme.GetLocalisedText(ProductProfile))
                       };
        }
        /// <summary>
        /// Get the text to be displayed in the tax dropdown, for the ETP code 
        /// passed in. If ETP code is null, it would return an empty string.
        /// </summary>
        /// <param name="codeType">EtpCodeType value</param>
        /// <returns>Text to display</returns>
        public string GetTextForEtpCode(EtpCodeType? codeType)
        {
            // A null or unmapped code gives an empty string rather than an exception, so the
            // dropdown can show a blank entry.
            return codeType.HasValue && EtpCodeTextMap.ContainsKey((EtpCodeType)codeType)
                       ? EtpCodeTextMap[(EtpCodeType)codeType]
                       : string.Empty;
        }

        /// <summary>
        /// Get a value of default tax code for an ETP benefit type
        /// </summary>
        /// <param name="etpBenefitType">ETP benefit type</param>
        /// <returns>Tax code</returns>
        public EtpCodeType GetDefaultEtpCodeTypeForEtpBenefitType(EtpBenefitType etpBenefitType)
        {
            // A benefit type missing from the map throws KeyNotFoundException. Only the four
            // listed types are mapped.
            var mappedTaxCodes = EtpBenefitTypeCodesMap[etpBenefitType];

            // The default is the first code listed for the type. For example, GenuineRedundancy
            // gives D and CashOut gives T, so the map's order matters.
            return mappedTaxCodes.First();
        }

        /// <summary>
        /// Check if given ETP code is a valid ETP code for the given benefit type
        /// </summary>
        /// <param name="etpCodeType">ETP code type</param>
        /// <param name="etpBenefitType">ETP benefit type</param>
        /// <returns>True if the given ETP code is a valid ETP code</returns>
        public bool IsEtpCodeACodeOfBenefitType(EtpCodeType? etpCodeType, EtpBenefitType etpBenefitType)
        {
            // The ContainsKey check comes first, so an unmapped benefit type returns false instead
            // of throwing. A null code also returns false.
            return EtpBenefitTypeCodesMap.ContainsKey(etpBenefitType) && etpCodeType.HasValue
                   && EtpBenefitTypeCodesMap[etpBenefitType].In((EtpCodeType)etpCodeType);
        }
        #endregion [Public Members]

        #region EmployeePayrollDetails

        /// <summary>
        /// Expects the first entity parameter to be a boxed int. Any other value makes the cast
        /// throw.
        /// </summary>
        private int EmployeeId { get { return (int)EntInfo.Parameters[0]; } }


        public UIEmployeePayrollDetails EmployeePayrollDetailsEPS
        {
            get
            {
                // Fetched on first read and cached. The employee id is read only then, so later
                // parameter changes are not seen.
                return _employeePayrollDetailsEPS ?? (_employeePayrollDetailsEPS = GetEmployeePayrollDetails(this.EmployeeId));
            }
        }

        /// <summary>
        /// Each call creates its own service and builds a new UI model from the entity it returns.
        /// </summary>
        private UIEmployeePayrollDetails GetEmployeePayrollDetails(int employeeId)
        {
            var employeeService = this.Context.CreateService<IEmployeePayrollDetailsService>(false);
            var employeeOBj = employeeService.GetEmployeePayrollDetailsByEmployee(employeeId);

            return ConstructUIModel<IEmployeePayrollDetails, UIEmployeePayrollDetails>(employeeOBj);
        }

        #endregion
    }
}

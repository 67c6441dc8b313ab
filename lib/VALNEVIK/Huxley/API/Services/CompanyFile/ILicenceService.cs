/*
 * Validates, reads, changes and activates the licence. It moves the file between read-only,
 * checked-in-out read-only and read-writable states, confirms the licence, and returns a
 * fingerprint string.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.CompanyFile
{
    /// <summary>The company file's serial number, product level and activation.</summary>
    public interface ILicenceService : IServiceBase
    {
        IEnumerable<IValidationResult> ValidateLicence();
        VALNEVIK.Huxley.UI.API.Base.IUICompanyFileLicence GetCompanyFileLicence();
        /// <summary>
        /// The overloads update by serial number or by product level; ChangeSerialNumber is a
        /// separate call.
        /// </summary>
        void UpdateLicence(string serialNumber);
        void UpdateLicence(ProductCode productLevel);
        void ChangeSerialNumber(string serialNumber);
        void Activate(string serialNumber);
        /// <summary>
        /// ActivateWithLoken and ConfirmWithLoken are the variants that also take a loken string.
        /// </summary>
        void ActivateWithLoken(string serialNumber, string loken);
        void MakeFileReadOnly();
        void MakeFileCheckedInOutReadOnly();
        void MakeFileCheckedInOutReadWritable();
        /// <summary>
        /// The call with no arguments returns the confirmed licence as a Security entity; the
        /// product code overload returns nothing.
        /// </summary>
        VALNEVIK.Huxley.API.Entities.Security.ICompanyFileLicence Confirm();
        void Confirm(ProductCode productCode);
        void ConfirmWithLoken(string loken);
        string GetFingerPrint();
    }
}

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    using VALNEVIK.Huxley.UI.API.Base;

    /// <summary>
    /// Read-only state follows checkout state; the read-write change respects read-only set for
    /// other reasons.
    /// </summary>
    public interface IWritableCompanyFileHelper
    {
        /// <summary>
        /// Makes the the local file read write if and only if the company file is checked out, and the local
        /// file is not read-only for OTHER reasons
        /// </summary>
        /// <param name="onlineCompanyFile">The company file.</param>
        void MakeLocalFileCheckedInOutReadWritable(IUICompanyFile onlineCompanyFile);

        /// <summary>
        /// Makes the the local file read only if and only if the company file is checked out
        /// </summary>
        /// <param name="onlineCompanyFile">The company file.</param>
        void MakeLocalFileCheckedInOutReadOnly(IUICompanyFile onlineCompanyFile);

        /// <summary>
        /// makes the snapshot file read only if it's not read only
        /// </summary>
        /// <param name="myoxFile">The snapshot file.</param>
        void MakeSnapshotFileReadOnly(string myoxFile);
    }
}

/*
 * Declares an upload step that takes new cloud file settings and a local path and returns a Guid.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Upload
{
    using System;

    using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;

    public interface IFileUploadManager
    {
        Guid ManageUpload(NewCloudCompanyFileSettings settings, string filePath);
    }
}

using System;

namespace VALNEVIK.Huxley.API.Services.Migration
{
    /// <summary>Progress of a company file being uploaded to the online migration service.</summary>
    public class UploadFileProgressEventArgs : EventArgs
    {
    }
}

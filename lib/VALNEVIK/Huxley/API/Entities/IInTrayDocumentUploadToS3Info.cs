using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Where and how one document is to be uploaded: the address, the form field of the file, the other form fields and the key the document is stored under.</summary>
    public interface IInTrayDocumentUploadToS3Info
    {
        string UploadUrl { get; }
        string FileFormFieldName { get; }
        IDictionary<string, string> FormParameters { get; }
        string Key { get; }
    }
}

/*
 * What a form upload of a document needs: the upload URL, the name of the file's form field, extra
 * form parameters (starting empty) and the Key.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class InTrayDocumentUploadToS3Info : IInTrayDocumentUploadToS3Info
    {
        public string UploadUrl { get; set; }
        public string FileFormFieldName { get; set; }
        public IDictionary<string, string> FormParameters { get; set; } = new Dictionary<string, string>();
        public string Key { get; set; }
    }
}

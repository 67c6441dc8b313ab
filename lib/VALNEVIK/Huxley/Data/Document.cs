using System;
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class Document : IDocument
    {
        public string DocumentId { get; set; }
        public IList<AttachmentRelationship> Relationships { get; set; } = new List<AttachmentRelationship>();
        public Uri ThumbnailUri { get; set; }

        [JsonIgnore]
        public Image SourceImage { get; set; }
    }
}

using System;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A document in the In Tray; linked once it is used in a transaction.</summary>
    public class InTrayDocument : IBusinessObject
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string FileName { get; set; }
        public DateTime DateAdded { get; set; }
        public int? LinkedBusinessEventId { get; set; }
    }
}

/*
 * Summarises a business event by its id, the domain type behind it, the screen that created it if
 * known, its primary line type, and any extra data.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BaseBusinessEventSummary : IBaseBusinessEventSummary
    {
        public int Id { get; set; }
        public Type BusinessDomainType { get; set; }
        public int? CreatedByScreen { get; set; }
        public PrimaryBusinessEventLineTypes PrimaryLineType { get; set; }
        public object OtherInfo { get; set; }
    }
}

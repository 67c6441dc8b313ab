/*
 * A contact log row in which ContactDate is a plain DateTime, while RecontactDate is nullable.
 */
using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public interface IContactLogSummary
    {
        int Id { get; }
        DateTime ContactDate { get; }
        string Contact { get; }
        string Notes { get; }
        DateTime? RecontactDate { get; }
    }
}

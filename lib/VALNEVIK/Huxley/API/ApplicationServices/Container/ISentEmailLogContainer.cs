using System;

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    /// <summary>The period, in UTC, whose sent e-mails are asked for.</summary>
    public interface ISentEmailLogContainer
    {
        DateTime FromUtcDateTime { get; set; }
        DateTime ToUtcDateTime { get; set; }
    }
}

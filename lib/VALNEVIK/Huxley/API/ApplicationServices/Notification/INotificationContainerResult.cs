using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.API.ApplicationServices.Notification
{
    /// <summary>The notification queue's answer to a batch: whether it was sent, and what it refused.</summary>
    public interface INotificationContainerResult
    {
        bool WasSent { get; }
        IEnumerable<IValidationResult> ValidationResults { get; }
    }
}

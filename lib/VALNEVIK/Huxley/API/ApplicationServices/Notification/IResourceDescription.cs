using System;
using VALNEVIK.Huxley.API.Entities.Notification;

namespace VALNEVIK.Huxley.API.ApplicationServices.Notification
{
    /// <summary>Which document an attachment is: its kind and the record it was made from.</summary>
    public interface IResourceDescription
    {
        EmailResourceType Type { get; set; }
        Guid Uid { get; set; }
    }
}

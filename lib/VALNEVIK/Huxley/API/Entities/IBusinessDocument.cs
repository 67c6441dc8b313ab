using System;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A stored sale or purchase document, known everywhere by its unique id.</summary>
    public interface IBusinessDocument
    {
        Guid? UID { get; }
    }
}

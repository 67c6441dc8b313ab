using System;

namespace VALNEVIK.Huxley.API.Core
{
    /// <summary>A record whose unique id can be given before it is stored, instead of one made when it is.</summary>
    public interface IEntityUidSupport
    {
        Guid? UID { get; set; }
        bool UseSuppliedUid { get; set; }
    }
}

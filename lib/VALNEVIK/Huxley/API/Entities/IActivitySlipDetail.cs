using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The kind of record the export of activity slips writes; no export of it is stored here.</summary>
    public interface IActivitySlipDetail : IBusinessObject
    {
    }
}

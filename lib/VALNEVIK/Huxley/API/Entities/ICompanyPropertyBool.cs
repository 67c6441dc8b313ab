using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A named yes/no setting of the company file.</summary>
    public interface ICompanyPropertyBool : IBusinessObject
    {
        string Name { get; set; }
        bool Value { get; set; }
    }
}

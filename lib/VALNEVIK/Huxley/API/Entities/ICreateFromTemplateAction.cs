using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A recurring transaction: the template it is made from and the number it is given.</summary>
    public interface ICreateFromTemplateAction : IAggregateRoot
    {
        int TemplateId { get; set; }
        bool UseCustomNumber { get; set; }
        string CustomNumber { get; set; }
    }
}

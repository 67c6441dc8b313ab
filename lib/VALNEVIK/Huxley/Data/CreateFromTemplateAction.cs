using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class CreateFromTemplateAction : ICreateFromTemplateAction
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public int TemplateId { get; set; }
        public bool UseCustomNumber { get; set; }
        public string CustomNumber { get; set; }
    }
}

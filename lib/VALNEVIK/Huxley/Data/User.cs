using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class User : IUserLookup, IBusinessObject
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string UserName { get; set; }
    }
}

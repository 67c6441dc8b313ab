using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A custom list value; the type and index of its list are copied in when it is saved.</summary>
    public class CustomListValue : ICustomListValue, ICustomListValueLookup
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public int CustomListId { get; set; }
        public string Name { get; set; }
        public int ListType { get; set; }
        public int ListIndex { get; set; }
        int ICustomListValueLookup.CustomListID => CustomListId;

        string ICustomListValue.Value
        {
            get { return Name; }
            set { Name = value; }
        }
    }
}

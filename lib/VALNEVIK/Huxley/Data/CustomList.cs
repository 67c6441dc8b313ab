/*
 * Names a custom list of a given type at an index.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class CustomList : ICustomList, ICustomListLookup
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public CustomListType Type { get; set; }
        public int Index { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The lookup view exposes Type as its underlying int, and both interfaces read their list
        /// index from Index.
        /// </summary>
        int ICustomListLookup.ListType => (int)Type;
        int ICustomListLookup.ListIndex => Index;
        string ICustomListLookup.ListName => Name;
        int ICustomList.ListIndex => Index;
    }
}

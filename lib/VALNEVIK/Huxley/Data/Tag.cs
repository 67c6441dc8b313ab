/*
 * A tag with a name, description and IsSystem flag; IsNew holds only while Id is 0.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class Tag : ITag
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsSystem { get; set; }
    }
}

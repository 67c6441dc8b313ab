/*
 * Wraps one comment for reading or replacing; it starts null.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class CommentContainer : ICommentContainer
    {
        public IComment Comment { get; set; }
    }
}

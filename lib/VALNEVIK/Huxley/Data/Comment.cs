/*
 * Serves a description as entity, summary and lookup from one object. An Id of zero means the
 * comment is new.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class Comment : IComment, ICommentSummary, ICommentLookup
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string Description { get; set; }
    }
}

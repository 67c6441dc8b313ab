/*
 * Supplies comment lookups sorted by description and lets the user add a new comment from typed
 * text. The text is cut to MaxCommentSize characters and inserted through an easy-add comment
 * service, which is either handed to the constructor or created from the context on first use.
 */
namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
    using System;
    using System.Collections.Generic;
    using Huxley.API.Entities;
    using Huxley.API.Services.Entities;
    using ApplicationServices.EasyAdd;
    using Model.Facades.SalesAndPurchases;
    using Presentation.API;
    using Presentation.API.PresentationEntities;
    using System.Linq;

    public class CommentLookupController : BaseLookupController<IPresentationLookupService, ICommentLookup, UICommentLookup, IComment, ICommentService>
    {
        private IEasyAddCommentService _easyAddService;

        public CommentLookupController()
        {
        }

        public CommentLookupController(IEasyAddCommentService easyAddService)
        {
            EasyAddService = easyAddService;
        }

        protected override IEnumerable<ICommentLookup> GetDataObjectList()
        {
            IEnumerable<ICommentLookup> result;

            if (!Context.TryGetLookupData(out result))
            {
                result = ObjectService.GetAllLookups(Huxley.API.Enums.SetType.Comment).OfType<ICommentLookup>();
            }

            // Count() enumerates the sequence, and sorting is skipped for null, empty or
            // single-item results, which come back unchanged.
            return result != null && result.Count() > 1 ? result.OrderBy(a => a.Description) : result;
        }
        
        private IEasyAddCommentService EasyAddService
        {
            // Created lazily and then kept, so every later call reuses the same service instance.
            get { return _easyAddService ?? (_easyAddService = Context.CreateService<IEasyAddCommentService>(false)); }
            set { _easyAddService = value; }
        }

        public UIComment PerformEasyAdd(string sourceText)
        {
            if (sourceText == null)
            {
                return null;
            }

            var comment = sourceText;
            // Example: with the default of 2000, a 2500-character text is stored as its first 2000
            // characters; text of 2000 or fewer characters goes in whole.
            if (sourceText.Length > MaxCommentSize)
            {
                comment = sourceText.Substring(0, MaxCommentSize);
            }
            
            // A validation failure from GetNewItem or Insert is passed to
            // HandleValidationException and the method then returns null; other exceptions reach
            // the caller.
            try
            {
                IComment newComment = EasyAddService.GetNewItem(comment);
                newComment = EasyAddService.Insert(newComment);

                return new UIComment(newComment);
            }
            catch (Huxley.API.HuxleyValidationException validationException)
            {
                HandleValidationException(validationException);
            }
            return null;
        }

        public override ICommentLookup GetLookupById(int id, params object[] otherInfo)
        {
            return GetLookupById(ObjectService, id);
        }

        /// <summary>
        /// Static, so callers holding only a lookup service can fetch a comment by id; the instance
        /// override ignores otherInfo and passes its own ObjectService.
        /// </summary>
        public static ICommentLookup GetLookupById(IPresentationLookupService service, int id)
        {
            return service.GetCommentLookupById(id);
        }

        public int MaxCommentSize = 2000;
    }
}

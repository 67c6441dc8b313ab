/*
 * Lists comment summaries from the sales-and-purchases info container and gives the base class the
 * comment service it uses for deleting. The container is fetched from the context on every load,
 * and a missing container yields a null list.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;

namespace VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases
{
    public class CommentListController : BaseControllerBusinessObject<IPresentationService, ICommentSummary, UICommentSummary>
    {
        public CommentListController()
        {
            // Set in the constructor so it is in effect before the first load.
            LoadDataOnBackgroundWorker = true;
        }
        public new SalesAndPurchasesInfoContext Context
        {
            get { return (SalesAndPurchasesInfoContext)base.Context; }
        }

        protected override IEnumerable<ICommentSummary> GetDataObjectList()
        {
            ISalesAndPurchasesInfoContainer container = Context.GetContainerObject();
            if (container == null)
                return null;
            return container.Comments;
        }

        protected override IDeletingService GetDeletingService()
        {
            return CommentService;
        }

        private ICommentService CommentService
        {
            // Each access asks the context for a new service instead of caching one.
            get { return Context.CreateService<ICommentService>(false); }
        }
    }
}

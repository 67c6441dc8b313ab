/*
 * Lets a single comment be opened, edited and saved. GetDataObject looks up the comment in the
 * context's container using the entity id. On save, SetContainerWithObjectsToProcess puts the
 * edited business object into the comment container and collects its local validation results.
 * After a successful process the record's dirty flag is cleared, and a newly created record can
 * take its description from a lone string parameter.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;

namespace VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases
{
    public class CommentController : BaseControllerRootEntity<ICommentService, Huxley.API.Entities.IComment, UICommentList, UIComment>
    {
        public new CommentContext Context
        {
            get { return (CommentContext)base.Context; }
        }

        public override Huxley.API.Entities.IComment GetDataObject()
        {
            // With no id there is nothing to look up, so null is returned rather than an error; a
            // missing container or comment for a given id is treated as an error below.
            if (EntInfo.Id == null)
                return null;
            ICommentContainer container = Context.GetContainerObject(Convert.ToInt32(EntInfo.Id));
            if (container == null || container.Comment == null)
                throw new HuxleyUIException(UIExceptionCode.DataObjectNotFound);
            return container.Comment;
        }

        protected override void SetContainerWithObjectsToProcess(Huxley.API.Core.IObjectContainer container,
            List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);
            ICommentContainer commentContainer = container as ICommentContainer;
            if (commentContainer == null)
                return;
            // If the comment container already has a comment, don't set it.
            // This is only the case if we are doing a custom version of this container
            // that accepts an enity's comment container and has already set the comment.
            if (commentContainer.Comment != null)
                return;
            // A record that cannot be saved leaves the container's comment null, so no comment
            // goes into the container.
            if (!DataRecord.CanPerformSave)
                return;
            commentContainer.Comment = DataRecord.BusinessObject;
            // Local validation results are appended to the caller's shared list, so they sit
            // alongside whatever the base step added.
            if (DataRecord is IUIValidatableLocal)
            {
                results.AddRange(((IUIValidatableLocal)DataRecord).ValidationResultsLocal());
            }
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            // Cleared only after processing succeeds, so a failed save leaves the record marked
            // dirty.
            DataRecord.ResetIsDirty();
        }

        protected override void OnAfterDataRecordCreated(UIComment dataRecord)
        {
                    // Only a single parameter that is a string is used; a null array, any other
                    // count or a non-string value leaves the new record as created.
                    if (EntInfo.Parameters != null)
            {
                if (EntInfo.Parameters.Length == 1)
                {
                    if (EntInfo.Parameters[0] is string)
                    {
                        // This is for Quick Pay Bank Transaction Comment
                        dataRecord.Description = EntInfo.Parameters[0].ToString();
                    }
                }
            }
        }
    }
}

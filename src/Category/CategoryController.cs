/*
 * Edits a single category record. GetDataObject loads the category from its container by the id in
 * EntInfo, or yields none for a new record, and OnAfterDataRecordCreated fills in defaults. On
 * save, the category and its local validation results go into the container. The record is marked
 * clean once processing succeeds, and the cached category detail set is cleared after a successful
 * save. Delete errors and warnings are shown through CategoryDeleteMessageHelper.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Category;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Controllers.Category
{
    public class CategoryController : BaseControllerRootEntity<ICategoryService, VALNEVIK.Huxley.API.Entities.ICategory, UICategory>
    {
        protected override void OnAfterDataRecordCreated(UICategory dataRecord)
        {
            // A category number is taken from the parameters only when there is exactly one and it
            // is a string; otherwise it stays unset.
            if (EntInfo.Parameters != null)
            {
                if (EntInfo.Parameters.Length == 1)
                {
                    if (EntInfo.Parameters[0] is string)
                    {
                        dataRecord.CategoryNumber = EntInfo.Parameters[0].ToString();
                    }
                }
            }

            // The default name is applied in every case, including when a number was passed.
            dataRecord.Name = Resources.Languages.CategoryDetail_DefaultName;
        }

        protected override void SaveChangesOnAfterSaveSuccess()
        {
            base.SaveChangesOnAfterSaveSuccess();
            // Runs after the base handling and clears the cached CategoryDetail set.
            Context.ClearCache(SetType.CategoryDetail);
        }

        private CategoryContext Context
        {
            // If the base context is not a CategoryContext, a new CategoryContext wrapping it is
            // created on each access.
            get { return base.Context is CategoryContext ? base.Context as CategoryContext : new CategoryContext(base.Context); }
        }

        public override VALNEVIK.Huxley.API.Entities.ICategory GetDataObject()
        {
            // A null Id means a new record, as CategoryListController passes for EditMode.New, so
            // nothing is loaded.
            if (EntInfo.Id == null)
            {
                return null;
            }

            // Convert.ToInt32 throws if the Id cannot be converted to an int.
            var container = Context.GetContainerObject(Convert.ToInt32(EntInfo.Id));

            // A missing container or category is raised as a HuxleyUIException rather than
            // returned as null, which would look like a new record.
            if (container == null || container.Category == null)
            {
                throw new HuxleyUIException(UIExceptionCode.FailureToRetrieveSelectedData);
            }

            return container.Category;
        }

        protected override void SetContainerWithObjectsToProcess(Huxley.API.Core.IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);
            var categoryContainer = container as VALNEVIK.Huxley.ApplicationServices.Container.API.ICategoryContainer;

            if (categoryContainer == null)
            {
                return;
            }

            // When the record cannot be saved, the container gets no category and no validation
            // results are added.
            if (!DataRecord.CanPerformSave) { return; };

            categoryContainer.Category = DataRecord.BusinessObject;
            results.AddRange(DataRecord.ValidationResultsLocal());
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            // The record is marked clean only after the container was processed successfully.
            DataRecord.ResetIsDirty();
        }

        public bool CategoryExists(int categoryId)
        {
            return Context.isCategoryExists(categoryId);
        }

        public void DisplayValidationExceptionNotification(VALNEVIK.Huxley.API.HuxleyValidationException exception, UIViewType screenInError)
        {
            CategoryDeleteMessageHelper.DisplayValidationExceptionNotification(exception, screenInError, ProductProfile);
        }

        public bool DisplayValidationWarningPrompt(IUIWarningConfirmationEventArgs wcea)
        {
            return CategoryDeleteMessageHelper.DisplayValidationWarningPrompt(wcea, ProductProfile);
        }
    }
}

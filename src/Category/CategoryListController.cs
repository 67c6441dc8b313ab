/*
 * Lists categories for a grid, taken from the list context's container and sorted by Identifier.
 * Inactive categories are hidden unless ShowInactive is set. The controller also switches a
 * category between active and inactive through a category service and reloads the grid on request.
 * It opens the category detail view in update mode for an existing item, or in new mode when none
 * is given.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Category;

namespace VALNEVIK.Huxley.UI.Controllers.Category
{
    public class CategoryListController : BaseControllerBusinessObject<IPresentationService, ICategorySummary, UICategorySummary>
    {
        private bool _showInactive;

        public CategoryListController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        private ICategoryListContext Context
        {
            // Uses as, so this is null when the base context is not an ICategoryListContext.
            get { return base.Context as ICategoryListContext; }
        }

        protected override IEnumerable<ICategorySummary> GetDataObjectList()
        {
            IEnumerable<ICategorySummary> results = Context.GetContainerObject().Categories;

            if (!_showInactive)
            {
                // Here _showInactive is false, so the test keeps only rows with IsActive true.
                results = results.Where(l => l.IsActive == !_showInactive);
            }

            return results.OrderBy(a => a.Identifier);
        }

        protected override IDeletingService GetDeletingService()
        {
            return CategoryService;
        }

        public void ToggleActiveStatus(UICategorySummary uiCategory)
        {
            if (uiCategory != null)
            {
                // The item is read again from the service by Id, flipped and written back; the
                // grid is not reloaded here, so callers use RefreshGridWithActiveStatus to show
                // the change.
                var item = CategoryService.GetItemById(uiCategory.Id);
                item.IsActive = !item.IsActive;
                CategoryService.UpdateItem(item);
            }
        }

        private ICategoryService CategoryService
        {
            // A new service is created from the context on each access.
            get { return ((IServiceCreator)Context).CreateService<ICategoryService>(false); }
        }

        public bool ShowInactive
        {
            get { return _showInactive; }
            // Setting this does not reload the data; RefreshGridWithActiveStatus must be called
            // afterwards.
            set { _showInactive = value; }
        }

        public void RefreshGridWithActiveStatus()
        {
            DataList.ReloadItems(GetDataObjectList());
        }

        public void LaunchCategoryDetail(UICategorySummary category, BeginNotificationRefreshMethod parentRefresh)
        {
            // A null category opens a new record with no Id, which
            // CategoryController.GetDataObject treats as nothing to load.
            EntityInfo entInfo= category != null ? new EntityInfo(typeof(UICategory),category.Id,EditMode.Update):new EntityInfo(typeof(UICategory), null, EditMode.New);
            Presenter.ShowUIView(UIViewType.Product_Category, entInfo, parentRefresh);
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

/*
 * Shared base for the find-transaction controllers. It holds the current search filter, exposes
 * the context as IFindTransactionsContext and maps the filter's year-end choice to a
 * Period13Options value. It also creates a lookup service on first use. Derived views read
 * SearchFilter and FilterPeriod13Option while searching, so a filter must be set before any search
 * or mapping runs.
 */
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.IAPI;
using VALNEVIK.Huxley.Library.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.FindTransactions;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Presentation.API;

namespace VALNEVIK.Huxley.UI.Controllers.FindTransactions
{
    public class FindTransactionsBaseController : BaseController
    {
        /// <summary>
        /// Null until SetSearchFilter is called; each call replaces the previous filter.
        /// </summary>
        private FindTransactionsSearchFilter _searchFilter;

        private IPresentationLookupService _presentationLookupService;

        public new IFindTransactionsContext Context
        {
            // A direct cast, so it throws InvalidCastException if the underlying context does not
            // implement IFindTransactionsContext.
            get { return (IFindTransactionsContext) base.Context; } 
        }

        protected override void OnAfterInitializedController()
        {
            ((IUIContainerContext<IFindTransactionsContainer>)Context).GetContainerObject();
        }

        public FindTransactionsSearchFilter SearchFilter
        {
            get { return _searchFilter; }
        }

        public void SetSearchFilter(FindTransactionsSearchFilter filter)
        {
            _searchFilter = filter;
        }

        public bool ChangeableTransactions
        {
            // When CompanyPreferences is null, transactions are treated as changeable.
            get { return CompanyPreferences == null || CompanyPreferences.ChangeableTransactions; }
        }

        public Period13Options FilterPeriod13Option()
        {
            // Requires SearchFilter to be set; with none set, reading TransactionYearEndType
            // throws NullReferenceException.
            switch (SearchFilter.TransactionYearEndType)
            {
                case FindTransactionYearEndType.Current:
                    return Period13Options.IncludeCurrentYear;
                case FindTransactionYearEndType.Historical:
                    return Period13Options.IncludeHistoricalYear;
                case FindTransactionYearEndType.Both:
                    return Period13Options.IncludeBoth;
                // Any unlisted value falls back to the current year, the same as Current.
                default:
                    return Period13Options.IncludeCurrentYear;
            }
        }

        protected IPresentationLookupService PresentationLookupService
        {
            // Created on first access and then reused for the rest of this controller's life.
            get { return _presentationLookupService ?? (_presentationLookupService = Context.CreateService<IPresentationLookupService>()); }
        }
    }
}

/*
 * Backs the advanced-filter dialog for printing or emailing pay slips. The filter object edited
 * here is the first entry of the entity-info parameters. Each property change on it triggers
 * validation of just that property. When the base class sets the container, the whole filter is
 * validated again and its results are handed back. Custom-list captions are taken from the
 * context's container when it has them, otherwise from the custom-list service, and are cached
 * after the first lookup.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll
{
    public class PrintPaySlipsAdvancedFiltersController : BaseControllerBusinessObject<IUIPrintEmailPaySlipsFilter, UIPrintEmailPaySlipsFilter>
    {
        private UIPrintEmailPaySlipsFilter _printPaySlipsFilter;
        private IEnumerable<ICustomList> _employeeCustomList;
        private ICustomListService _customLServ;

        private new PrintPaySlipsAdvancedFiltersContext Context
        {
            get { return (PrintPaySlipsAdvancedFiltersContext)base.Context; }
        }

        public UIPrintEmailPaySlipsFilter PrintPaySlipsFilter
        {
            get
            {
                // The filter is resolved lazily, on first read. While Parameters is null or empty
                // this returns null, and the lookup is tried again on the next read.
                if (_printPaySlipsFilter == null)
                {
                    if (EntInfo.Parameters != null)
                    {
                        if (EntInfo.Parameters.Count() > 0)
                        {
                            _printPaySlipsFilter = ((object[])EntInfo.Parameters)[0] as UIPrintEmailPaySlipsFilter;
                            // The handler is attached only when the field is first filled, so each
                            // filter instance is subscribed once.
                            _printPaySlipsFilter.UIPropertyChanged += _advicesFilter_UIPropertyChanged;
                        }
                    }
                }
                return _printPaySlipsFilter;
            }
            set { _printPaySlipsFilter = value; }
        }

        private void _advicesFilter_UIPropertyChanged(object sender, UIPropertyChangedEventArgs e)
        {
            // Validates only the property that changed, so the dialog can flag that one field as
            // it is edited.
            Validate(_printPaySlipsFilter, e.PropertyName);
        }

        protected override void SetContainerWithObjectsToProcess(Huxley.API.Core.IObjectContainer container, List<IUIValidationResult> results)
        {
            // Reads the field directly, so PrintPaySlipsFilter must have been read before this
            // runs. The full set of validation results is appended to the caller's list.
            Validate(_printPaySlipsFilter);
            results.AddRange(_printPaySlipsFilter.ValidationResults().ToList());
        }

        public string GetCustomText(int index)
        {
            // The index is one-based and ListIndex is zero-based, so GetCustomText(1) returns the
            // name whose ListIndex is 0. First throws if no list has that index.
            var result = EmployeeCustomList.First(c => c.ListIndex == index - 1);
            return result.Name;
        }

        private IEnumerable<ICustomList> EmployeeCustomList
        {
            get
            {
                if (_employeeCustomList != null)
                {
                    return _employeeCustomList;
                }

                IPrintPaySlipsAdvancedFiltersContainer container = Context.GetContainerObject();
                // The container's lists are preferred, which saves a service call. The service is
                // used when there is no container or it has no lists.
                if (container != null && container.CustomLists != null)
                {
                    _employeeCustomList = container.CustomLists;
                }
                else
                {
                    _employeeCustomList = CustomLServ.GetCustomListByType(CustomListType.Employee);
                }
                // A null result from the service is not cached, so the lookup runs again on the
                // next access.
                return _employeeCustomList;
            }
        }

        public ICustomListService CustomLServ
        {
            get
            {
                // Created once per controller and reused for every later call.
                if (_customLServ == null)
                {
                    _customLServ = Context.CreateService<ICustomListService>(false);
                }
                return _customLServ;
            }
        }
    }
}

using System;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.Base
{

	/// <summary>
	/// Provides a base class for controlling business objects
	/// For example business objects like SalesInvoice, StockItem
	/// </summary>
	/// <typeparam name="TService">Service Interface, e.g. ISalesOrder</typeparam>
	/// <typeparam name="TBusinessObject">Business Object Interface, e.g ISalesOrder</typeparam>
	/// <typeparam name="TUIBusinessObjectList">UI Facade Business Object List, e.g. UISalesOrderList</typeparam>
    /// <typeparam name="TUIBusinessObject">UI Facade Business Object, e.g. UISalesOrder</typeparam>
    public abstract class BaseControllerHelper<TService, TBusinessObject, TUIBusinessObjectList, TUIBusinessObject> : BaseControllerBusinessObject<TService, TBusinessObject, TBusinessObject, TUIBusinessObjectList, TUIBusinessObject>, 
        IControllerHelper<TUIBusinessObjectList, TUIBusinessObject>
		where TBusinessObject : class
        where TUIBusinessObjectList : class, IUIObjectList<TUIBusinessObject, TBusinessObject>
        where TUIBusinessObject : class, IUIObject<TBusinessObject>
        where TService : class, IServiceBase
	{

        /// <summary>
        /// Defaults to true. The value is only stored here, so its effect depends on derived
        /// controllers that read it.
        /// </summary>
        public bool UseApplicationService { get { return _useApplicationService; } 
            set { _useApplicationService = value; } }
        private bool _useApplicationService = true;
    }
}

using System;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Base
{
    /// <summary>
    /// Shorthand for the common case where the list type is a UIObjectList of the UI entity and
    /// business object. It only fixes that type argument and adds no behaviour.
    /// </summary>
    public abstract class BaseControllerEntity<IServ, IRootPubBusObj, IPubBusObj, UIEnt> :
        BaseControllerEntity<IServ, IRootPubBusObj, IPubBusObj, UIObjectList<UIEnt, IPubBusObj>, UIEnt>
        where IPubBusObj : class, IDomainObject
        where IRootPubBusObj : class, IAggregateRoot
        where UIEnt : class, IUIObject<IPubBusObj>
        where IServ : class, IBusinessObjectService<IRootPubBusObj>
    {
    }

	/// <summary>
	/// Provides a base class for controlling business objects
	/// For example business objects like SalesInvoice, StockItem
	/// </summary>
	/// <typeparam name="IServ">Service Interface, e.g. ISalesOrder</typeparam>
	/// <typeparam name="IRootPubBusObj">Business Object Interface, e.g ISalesOrder</typeparam>
	/// <typeparam name="IPubBusObj">Business Object Interface, e.g. ISalesOrder</typeparam>
	/// <typeparam name="UIEntList">UI Facade Business Object List, e.g. UISalesOrderList</typeparam>
	/// <typeparam name="UIEnt">UI Facade Business Object, e.g. UISalesOrder</typeparam>
	public abstract class BaseControllerEntity<IServ, IRootPubBusObj, IPubBusObj, UIEntList, UIEnt>
		: BaseControllerBusinessObject<IServ, IRootPubBusObj, IPubBusObj, UIEntList, UIEnt>,
			IControllerEntity<UIEntList, UIEnt>
        where IRootPubBusObj : class, IAggregateRoot
		where IPubBusObj : class, IDomainObject
		where UIEntList : class, IUIObjectList<UIEnt, IPubBusObj>
        where UIEnt : class, IUIObject<IPubBusObj>
        where IServ : class, IBusinessObjectService<IRootPubBusObj>
	{

        /// <summary>
        /// The base save changes method
        /// </summary>
        protected override object SaveChangesPerformSave(object objectToSave)
        {
            // Anything that is not the root business object type is ignored and returns null
            // rather than throwing, so callers must treat null as nothing saved.
            var pObj = objectToSave as IRootPubBusObj;
            if (pObj == null) return null;
            // IsNew decides between insert and update, and the service result is passed back
            // unchanged.
            if (pObj.IsNew)
            {
                return ObjectService.InsertItem(pObj);
            }
            return ObjectService.UpdateItem(pObj);

        }
		#region CTORs
		/// <summary>
		/// Initialises a new instance of the BaseControllerEntity controller.
		/// </summary>
		protected BaseControllerEntity()
		{
		}


		#endregion
	}
}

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
	/// Simple Version When the interface for service, root object, business object, is Same e.g IGetENT IPayee
	/// </summary>
	/// <typeparam name="IServ"></typeparam>
	/// <typeparam name="IPubBusObj"></typeparam>
	/// <typeparam name="UIEnt"></typeparam>
	public abstract class BaseControllerRootEntity<IServ, IPubBusObj, UIEnt> :
		BaseControllerRootEntity<IServ, IPubBusObj, UIEntityList<UIEnt, IPubBusObj>, UIEnt>
		where IPubBusObj : class, IAggregateRoot
		where UIEnt : class, IUIEntity<IPubBusObj>
		where IServ : class, IBusinessObjectService<IPubBusObj>
	{
	}
	/// <summary>
	/// Provides a base class for controlling business objects
	/// For example business objects like SalesInvoice, StockItem
	/// </summary>
	/// <typeparam name="IServ">Service Interface, e.g. ISalesInvoice</typeparam>
	/// <typeparam name="IPubBusObj">Business Object Interface, e.g. ISalesInvoice</typeparam>
	/// <typeparam name="UIEntList">UI Facade Business Object List, e.g. UISalesOrderList</typeparam>
	/// <typeparam name="UIEnt">UI Facade Business Object, e.g. UISalesInvoice</typeparam>
	public abstract class BaseControllerRootEntity<IServ, IPubBusObj, UIEntList, UIEnt> :
		BaseControllerEntity<IServ, IPubBusObj, IPubBusObj, UIEntList, UIEnt>,
		IControllerRootEntity<UIEntList, UIEnt>

		where IPubBusObj : class, IAggregateRoot
		where UIEntList : class, IUIEntityList<UIEnt, IPubBusObj>
		where UIEnt : class, IUIEntity<IPubBusObj>
		where IServ : class, IBusinessObjectService<IPubBusObj>
	{
		#region Ovveride BaseControllerObjects

		/// <summary>
		/// Implemented by derived controllers to provide a new business object instance
		/// </summary>
		/// <returns></returns>
		/// <exception cref="NotSupportedException">Controller does not support new objects</exception>
		public override IPubBusObj GetNewItem()
		{
			return ObjectService.GetNewItem();
		}

		/// <summary>
		/// Called only from DataRecord ** DO NOT CALL manually **
		/// </summary>
		public override IPubBusObj GetDataObject()
		{
			// A null Id means there is no stored record. Default (null) is returned instead.
			if (EntInfo.Id != null)
			{
				// The Id goes through Convert.ToInt32, so it must be numeric or a numeric string.
				// For example, "42" loads item 42.
				var t = ObjectService.GetItemById(Convert.ToInt32(EntInfo.Id));

				// An Id that no longer resolves raises RecordDeleted rather than opening an empty
				// form.
				if (t == null) throw new HuxleyUIException(UIExceptionCode.RecordDeleted);

				return t;
			}
			return default(IPubBusObj);
		}
		#endregion

		#region CTORs
		/// <summary>
		/// Initialises a new instance of the BaseControllerRootEntity controller.
		/// </summary>
		protected BaseControllerRootEntity()
		{
		}


		#endregion
	}
}

/*
 * Opens a create view for a lookup item the user typed. When that view reports back, the new item
 * is written into a property of the target record by reflection.
 */
using System;
using VALNEVIK.Huxley.UI.API.Base;
using ReflectionPropertyInfo = System.Reflection.PropertyInfo;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
	internal class ProcessNewLookupItemBehavior: IProcessNewLookupItemBehavior
	{
		readonly IUIViewPresenter _presenter;
		readonly IProcessNewLookupProvider _provider;

		public ProcessNewLookupItemBehavior(IUIViewPresenter presenter, IProcessNewLookupProvider provider)
		{
			_presenter = presenter;
			_provider = provider;
		}

		public void Process(string newIdentifier, BeginNotificationRefreshMethod refreshMethod, Action<object, string> valueChanged = null)
		{
			// The caller's refresh runs first on every notification. The property is filled only
			// if the record, name and property exist and its current value is null, so a value
			// already present is never overwritten.
			BeginNotificationRefreshMethod handler = (UINotificationArgs notificationArg) =>
			{
				refreshMethod.Invoke(notificationArg);

				var record = _provider.TargetRecord();
				var property = _provider.TargetProperty();
				
				if (record == null)
				{
					return;
				}

				if (string.IsNullOrEmpty(property))
				{
					return;
				}
				
				ReflectionPropertyInfo propInfo = record.GetType().GetProperty(property);
				if (propInfo == null)
				{
					return;
				}

				if (propInfo.GetValue(record, null) != null)
				{
					return;
				}

				// The first notification parameter is read as the identifier of the created item.
				object val = _provider.GetItemByIdentifier(notificationArg.GetParameter<string>(0));
				propInfo.SetValue(record, val, null);

				if (valueChanged != null)
				{
					valueChanged(record, property);
				}
			};

			EntityInfo info = new EntityInfo(null, null, EditMode.Create, newIdentifier);
			_presenter.ShowUIView(_provider.ViewType, info, handler);
		}
	}
}

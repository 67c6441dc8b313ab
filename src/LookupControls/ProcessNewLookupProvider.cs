/*
 * Holds the record and property name that a newly created lookup item should fill, and hands out
 * the behaviour that does the filling.
 */
using System;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
	internal class ProcessNewLookupProvider: IProcessNewLookupProvider
	{
		protected readonly IUIContext Context;
		readonly object _targetRecord;
		readonly string _targetProperty;

		public ProcessNewLookupProvider(IUIContext context, object targetRecord, string targetProperty)
		{
			Context = context;
			_targetRecord = targetRecord;
			_targetProperty = targetProperty;
		}

		/// <summary>
		/// Both members throw here, and the behaviour's Process reads both, so a derived provider
		/// has to override them.
		/// </summary>
		public virtual UIViewType ViewType
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public virtual Func<string, object> GetItemByIdentifier
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public object TargetRecord()
		{
			return _targetRecord;
		}

		public string TargetProperty()
		{
			return _targetProperty;
		}

		public IProcessNewLookupItemBehavior Behavior
		{
			get
			{
				// Each read builds a new behaviour bound to the context's presenter and this
				// provider.
				return new ProcessNewLookupItemBehavior(Context.Presenter, this);
			}
		}
	}
}

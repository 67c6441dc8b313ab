/*
 * Edits one currency record. It is either the company's local currency, whose format lives in
 * company settings, or a foreign currency handled by the base root-entity controller. The entity
 * parameters decide which, and saving follows the same split. After a successful save the
 * terms-of-trade cache is cleared.
 */
using VALNEVIK.Huxley.API.DataAccess.Facade;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Currency;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Controllers.Currency
{
	public class CurrencyController : BaseControllerRootEntity<IIntCurrencyService, ICurrency, UIForeignCurrency>
	{
		private UILocalCurrency _local;

		public IUICurrencyWithFormat Currency
		{
			get
			{
				if (this.IsLocal)
				{
					if (this._local == null)
					{
						var formatModel = new UICurrencyFormat(this.CompanySettings.LocalCurrencyFormat);
						this._local = new UILocalCurrency(formatModel);
					}

					return this._local;
				}

				return this.DataRecord;
			}
		}

		public bool IsLocal
		{
			get
			{
				// The currency is local only when exactly one parameter is passed and it is
				// CurrencyType.Local. A null array, an array of any other length or any other
				// value means a foreign currency.
				if (this.EntInfo.Parameters != null)
				{
					if (this.EntInfo.Parameters.Length == 1)
					{
						if (this.EntInfo.Parameters[0] is CurrencyType)
						{
							if ((CurrencyType)this.EntInfo.Parameters[0] == CurrencyType.Local)
							{
								return true;
							}
						}
					}
				}

				return false;
			}
		}

		protected override object SaveChangesPerformSave(object objectToSave)
		{
			if (this.IsLocal)
			{
				// A local edit is saved by writing the whole company settings object back. If the
				// service can't be created, nothing is written and null is returned.
				var service = this.Context.CreateService<ICompanySettingsService>(false);

				if (service == null)
				{
					return null;
				}

				service.SetSettings(this.CompanySettings.BusinessObject);
			}
			else
			{
				return base.SaveChangesPerformSave(objectToSave);
			}

			return null;
		}

		protected override void SaveChangesOnAfterSaveSuccess()
		{
			base.SaveChangesOnAfterSaveSuccess();

			this.Context.ClearCache(SetType.TermsOfTrade);
		}

		protected override void OnAfterDataRecordCreated(UIForeignCurrency dataRecord)
		{
			base.OnAfterDataRecordCreated(dataRecord);
		}
	}
}

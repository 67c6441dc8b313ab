namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
	using VALNEVIK.Huxley.UI.API.Enums;
	using VALNEVIK.Huxley.UI.Controllers.Base;
	using VALNEVIK.Huxley.UI.Controllers.Helpers;
	using VALNEVIK.Huxley.UI.Model.Context;

	public class PrintReceiptsController : BaseController
	{
		#region Props

		public virtual bool IsEmailReceiptsEnabled => this.Context.FeatureIsEnabledForCompany(Features.EmailReceipts);
		#endregion

		#region Methods

		/// <summary>
		///     Decides whether or not 'To be emailed' tab should be shown on the Receipt Printing Summary Window.
		/// </summary>
		/// <returns>Bool info</returns>
		public bool ShouldShowToBeEmailedTab()
		{
			// The tab depends on whether the file is online, the compliance region and the
			// company's email receipts feature.
			return ReceiptDeliveryStatusVisibility.ShouldShow(this.IsOnlineFile, this.ComplianceRegion, this.IsEmailReceiptsEnabled);
		}

		#endregion
	}
}

/*
 * Sets up the shared aged-transactions controller for suppliers: the constructor installs the
 * payable behavior, and the overrides supply the form and column captions that the base class
 * leaves null.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
	using VALNEVIK.Huxley.API.ApplicationServices.Container;
	using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
	using VALNEVIK.Huxley.UI.API.Base;
	using VALNEVIK.Huxley.UI.Controllers.Base;
	using VALNEVIK.Huxley.UI.Framework.ModelProperties;
	using VALNEVIK.Huxley.UI.Model.Context;
	using VALNEVIK.Huxley.UI.Model.Facades.Base;
	using VALNEVIK.Huxley.UI.Model.Facades.Cards;
	using VALNEVIK.Huxley.Utilities;
	using VALNEVIK.Huxley.API.Entities;

	public class AgedPayableAnalysisController : AgedTransactionsAnalysisController
	{
		public AgedPayableAnalysisController()
		{
			// Behavior must be set here, because the base class reaches it for period captions,
			// data loading, chart colors and opening transactions.
			this.Behavior = new AgedPayableBehavior(this);
		}

		public override string FormCaption
		{
			get
			{
				return "Aged Payables - Outstanding purchase analysis";
			}
		}

		public override string ColumnDateCaption
		{
			get
			{
				return "Date";
			}
		}

		public override string ColumnNumberCaption
		{
			get
			{
				return "Purchase No.";
			}
		}
	}
}

/*
 * Lists the jobs of LinkedCard, which are fetched once from the presentation service and cached in
 * CardJobs, then filtered by JobCompleteTypeFilter. The test for completeness depends on the
 * product code.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
	using System.Collections.Generic;
	using System.Linq;
	using VALNEVIK.Huxley.API.Configuration;
	using VALNEVIK.Huxley.Presentation.API;
	using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
	using VALNEVIK.Huxley.UI.Controllers.Base;
	using VALNEVIK.Huxley.UI.Model.Facades.Cards;
	using VALNEVIK.Huxley.UI.Model.Facades.Jobs;

	public class CardJobController : BaseControllerBusinessObject<IPresentationService, ICardJob, UICardJob>
	{
		public CardJobController()
		{
			// Turns off the base class's background-worker loading for this controller.
			LoadDataOnBackgroundWorker = false;
		}

		JobCompleteType _jobCompleteType = JobCompleteType.All;
		
		public JobCompleteType JobCompleteTypeFilter
		{ 
			get
			{
				return _jobCompleteType;
			}

			set
			{
				_jobCompleteType = value;
				// Calls ResetData after storing the filter; GetDataObjectList reuses the cached
				// CardJobs, which only ResetCardJobs fetches again.
				ResetData();
			}
		}

		public UICard LinkedCard
		{
			get;
			set;
		}

		public void ResetCardJobs()
		{
			if (LinkedCard != null)
			{
				CardJobs = ObjectService.GetCardJobs(LinkedCard.Id);
			}
		}

		public IEnumerable<ICardJob> CardJobs
		{
			get;
			set;
		}

		protected override IEnumerable<ICardJob> GetDataObjectList()
		{
			if (LinkedCard == null)
			{
				return null;
			}

			if (CardJobs == null)
			{
				ResetCardJobs();
			}

			var data = CardJobs;
			// Payroll splits jobs on IsActive. Other products split on PercentCompleted, so 100
			// counts as Complete and 60 as Incomplete. JobCompleteType.All returns every cached
			// job.
			if (ProductCode == ProductCode.Payroll)
			{
				switch (_jobCompleteType)
				{
					case JobCompleteType.Incomplete:
						data = data.Where(j => j.IsActive);
						break;
					case JobCompleteType.Complete:
						data = data.Where(j => !j.IsActive);
						break;
				}
			}
			else
			{
				switch (_jobCompleteType)
				{
					case JobCompleteType.Incomplete:
						data = data.Where(j => j.PercentCompleted < 100);
						break;
					case JobCompleteType.Complete:
						data = data.Where(j => j.PercentCompleted == 100);
						break;
				}
			}

			return data;
		}
	}
}

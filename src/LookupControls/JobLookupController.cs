/*
 * Supplies the job list for a lookup control and creates new jobs from typed text.
 * GetDataObjectList takes the cached lookup data when the context has it, or else calls the
 * service method for the job type. It then applies the active-only filter and sorts by the display
 * style. The JobType, ShowActiveJobs, ValueDisplayStyle and SetFilterType setters change the
 * shared filter or style and call ResetData so the list is rebuilt. PerformEasyAdd inserts a job
 * through the easy-add service and returns it wrapped for the UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using VALNEVIK.Huxley.UI.API;

using Languages = VALNEVIK.Huxley.UI.Resources.Languages;
using UIEnums = VALNEVIK.Huxley.UI.API.Enums;
using ServiceCreator = VALNEVIK.Huxley.UI.API.Base.IServiceCreator;

using UIModel = VALNEVIK.Huxley.UI.Model.Facades.Jobs;

using BSEntity = VALNEVIK.Huxley.API.Entities;
using BSService = VALNEVIK.Huxley.API.Services.Entities;
using BSBORule = VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Core;

using VALNEVIK.Huxley.ApplicationServices.EasyAdd;

using Result = VALNEVIK.Huxley.PresentationDomain.PresentationEntities.Lookups;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
  using Model = VALNEVIK.Huxley.Presentation.API.PresentationEntities;
  using API = VALNEVIK.Huxley.Presentation.API;
  public class JobLookupController
    : BaseLookupController<API.IPresentationLookupService, Model.IJobLookup, UIModel.UIJobLookup, BSEntity.IJob, BSService.IJobService>
  {
    #region private members

    /// <summary>
    /// Holds the job type and active-only choice read by GetDataObjectList and PerformEasyAdd.
    /// SetFilterType may replace it with null, which these readers treat as Unknown type with no
    /// active filter.
    /// </summary>
    JobLookupFilter _filterType = new JobLookupFilter();
    UIEnums.EntityComboBoxValueDisplayStyle _valueDisplayStyle;
    UIEnums.JobType _jobtype;
    private bool _showActiveJobs;
    #endregion

    #region protected

    protected override IEnumerable<Model.IJobLookup> GetDataObjectList()
    {
      IEnumerable<Model.IJobLookup> returnComboItems = null;
      // The cached list, when present, holds every job, so the header and non-header cases filter
      // it here instead of calling the narrower service methods.
      var cacheAvailable = Context.TryGetLookupData(out returnComboItems);
      
      // A null filter falls through to Unknown, the full list. A job type value not named below
      // matches no case and keeps whatever TryGetLookupData returned.
      switch (_filterType?.JobType ?? UIEnums.JobType.Unknown)
      {
        case UIEnums.JobType.Unknown:
          if (!cacheAvailable)
            returnComboItems = ObjectService.GetAllJobLookups();
          break;
        case UIEnums.JobType.NonHeader:
          if (!cacheAvailable)
            returnComboItems = ObjectService.GetDetailJobLookups();
          else
            returnComboItems = returnComboItems.Where(j => !j.IsHeader);
          break;
        case UIEnums.JobType.HeaderOny:
          if (!cacheAvailable)
            returnComboItems = ObjectService.GetHeaderJobLookups();
          else returnComboItems = returnComboItems.Where(j => j.IsHeader);
          break;
      }

      // Apply filtering based on _filterType
      if (_filterType?.IsActiveOnly == true)
      {
        // IsVisible stands for active here, and the filter runs before sorting, so only visible
        // jobs are ordered.
        returnComboItems = returnComboItems.Where(j => j.IsVisible);
      }
      
      // Lists of zero or one item are returned unsorted. Count() walks the filtered sequence once
      // to decide this.
      if (returnComboItems != null && returnComboItems.Count() > 1)
      {
        switch (_valueDisplayStyle)
        {
          case UIEnums.EntityComboBoxValueDisplayStyle.IdentifierThenName:
            return returnComboItems.OrderBy(a => a.Identifier);
          case UIEnums.EntityComboBoxValueDisplayStyle.NameOnly:
            return returnComboItems.OrderBy(a => a.Name);
          default:
            // Any other style orders by Identifier and breaks ties by Name, so jobs A1/Zinc and
            // A1/Bolt come out with Bolt first.
            return returnComboItems.OrderBy(a => a.Identifier).ThenBy(a => a.Name);
        }
      }
      return returnComboItems;
    }
    #endregion protected
    
    #region Properties

    public UIEnums.EntityComboBoxValueDisplayStyle ValueDisplayStyle
    {
      get { return _valueDisplayStyle; }
      set
      {
        _valueDisplayStyle = value;
        // Sort order depends on the style, so the data is reset to be rebuilt in the new order.
        ResetData();
      }
    }

    public UIEnums.JobType JobType
    {
      get { return _jobtype; }
      set
      {
        _jobtype = value;
        // A filter set to null through SetFilterType is recreated here, so the new job type always
        // has a filter to go into.
        if (_filterType == null)
        {
          _filterType = new JobLookupFilter();
        }

        if (_filterType != null)
        {
          _filterType.JobType = value;
        }

        ResetData();
      }
    }
    
    public bool ShowActiveJobs
    {
      get { return _showActiveJobs; }
      set
      {
        _showActiveJobs = value;
        if (_filterType == null)
        {
          _filterType = new JobLookupFilter();
        }

        _filterType.IsActiveOnly = value;
        ResetData();
      }
    }    

    #endregion Properties
    
    /// <summary>
    /// Set the JobLookupFilter to the velues from Model.
    /// </summary>
    public void SetFilterType(JobLookupFilter filterType)
    {
      // Compares by reference, so passing the same instance again after changing its values does
      // not trigger a reset.
      if (_filterType != filterType)
      {
        _filterType = filterType;
        ResetData();
      }
    }
    
    public IList GetActiveList()
    {
      // Filters the loaded list on IsActive, and returns null when no data list is loaded.
      return DataList?.Where(x => x.IsActive).ToList();
    }
    
   
    /// <summary>
    /// Method used to create a new Job by calling the EasyAdd Service.
    /// </summary>
    /// <param name="sourceText">The text input to define the new object.</param>
    /// <returns></returns>
    public UIModel.UIJob PerformEasyAdd(string sourceText)
    {
      IEasyAddJobService easyAddJobService = Context.CreateService<IEasyAddJobService>(false);
      string text = sourceText;
      string name = Languages.JobDetail_DefaultJobName;
      try
      {
        BSEntity.IJob newJob = easyAddJobService.GetNewItem(text, name);
        
        // A job added while the control lists only header jobs is flagged as a header, so it
        // appears in that list after reload. Every new job is made visible.
        if (_filterType?.JobType == UIEnums.JobType.HeaderOny)
        {
          newJob.IsHeader = true;
        }
        newJob.IsVisible = true;
        // Insert returns the stored job, which replaces the unsaved one before it is wrapped.
        newJob = easyAddJobService.Insert(newJob);
        return new UIModel.UIJob(newJob);
        
      }
      catch (Huxley.API.HuxleyValidationException ex)
      {
        // Validation failures go to the base handler and the method returns null. Other exceptions
        // propagate to the caller.
        HandleValidationException(ex);
      }
      return null;
    }

    public override Model.IJobLookup GetLookupById(int id, params object[] otherInfo)
    {
      // The extra arguments are ignored, and the lookup goes straight to the service by id.
      return GetLookupById(ObjectService, id);
    }

    public static Model.IJobLookup GetLookupById(API.IPresentationLookupService service, int id)
    {
      return service.GetJobLookupById(id);
    }
  }
}

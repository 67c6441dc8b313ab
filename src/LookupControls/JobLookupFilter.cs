using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
  /// <summary>
  /// Used to restrict the job lookups returned.
  /// </summary>
  public class JobLookupFilter
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public JobLookupFilter()
    {
      // Unknown together with IsActiveOnly false is the default filter state.
      JobType = JobType.Unknown;
      IsActiveOnly = false;
    }

    /// <summary>
    /// Gets or sets the type of the job.
    /// </summary>
    /// <value>
    /// The type of the job.
    /// </value>
    public JobType JobType { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is active only.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is active only; otherwise, <c>false</c>.
    /// </value>
    public bool IsActiveOnly { get; set; }
  }
}

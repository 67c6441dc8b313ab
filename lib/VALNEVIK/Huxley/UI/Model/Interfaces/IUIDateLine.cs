using System;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>A line with the date of what it charges for.</summary>
    public interface IUIDateLine
    {
        DateTime? Date { get; set; }
    }
}

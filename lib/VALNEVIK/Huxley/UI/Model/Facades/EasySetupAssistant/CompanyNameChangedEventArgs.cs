/*
 * Event data for a company name change, carrying the name exactly as it was set, possibly null.
 */
using System;

namespace VALNEVIK.Huxley.UI.Model.Facades.EasySetupAssistant
{
    public class CompanyNameChangedEventArgs : EventArgs
    {
        public CompanyNameChangedEventArgs(string source)
        {
            Source = source;
        }

        /// <summary>The company name as typed.</summary>
        public string Source { get; }
    }
}

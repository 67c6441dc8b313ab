/*
 * Holds the filter choices for an invoice summary and raises PropertyChanged so bound controls
 * follow them. WorkinDollar and WorkinUnits always hold opposite values, starting on dollars.
 * AllEmployees with SelectedEmployees, and AllJobs with SelectedJobs, are pairs where the Selected
 * property only stores the inverse in the All flag; switching All on clears the chosen Card or
 * Job.
 */
using System.Collections.Generic;
using System.ComponentModel;
using VALNEVIK.Huxley.Presentation.API.Reporting.Reports.TimeBilling;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;

namespace VALNEVIK.Huxley.UI.Controllers.TimeBilling.TimeBillingInvoice
{
    /// <summary>
    ///     Summary of Filter Params
    /// </summary>
    public class InvoiceSummaryFilter : INotifyPropertyChanged
    {
        public int CustomerId { get; set; }

        private UICardLookup _card;

        public UICardLookup Card
        {
            get => _card;
            set
            {
                // Reassigning the same card raises no event.
                if (value == _card)
                    return;
                _card = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Card)));
            }
        }

        private UIJobLookup _job;

        public UIJobLookup Job
        {
            get => _job;
            set
            {
                if (value == _job)
                    return;
                _job = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Job)));
            }
        }
        private bool _workinDollar = true;
        public bool WorkinDollar
        {
            get => _workinDollar;
            set
            {
                _workinDollar = value;
                // Each setter writes both backing fields directly, so the pair stays opposite;
                // there is no change check, so the event is raised even when the value is
                // unchanged.
                _workinUnits = !value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WorkinUnits)));
            }
        }
        private bool _workinUnits;
        public bool WorkinUnits
        {
            get => _workinUnits;
            set
            {
                _workinUnits = value;
                _workinDollar = !value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WorkinUnits)));
            }
        }
        public List<UIActivitySlipSummary> ActivitySlips { get; set; }

        private bool _allEmployees = true;

        public bool AllEmployees
        {
            get => _allEmployees;
            set
            {
                if (value != _allEmployees)
                {
                    _allEmployees = value;
                    // Only turning the flag on clears Card and notifies; turning it off stores the
                    // value without raising AllEmployees.
                    if (value)
                    {
                        Card = null;
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AllEmployees)));
                    }
                }
            }
        }

        public bool SelectedEmployees
        {
            get => !AllEmployees;
            set
            {
                // Nothing is stored here; setting true makes AllEmployees false and keeps the
                // current Card.
                AllEmployees = !value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedEmployees)));
            }
        }

        private bool _allJobs = true;
        public bool AllJobs
        {
            get => _allJobs;
            set
            {
                if (value != _allJobs)
                {
                    _allJobs = value;
                    // As with employees, turning AllJobs on clears Job, which raises its own Job
                    // change event first.
                    if (value)
                    {
                        Job = null;
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AllJobs)));
                    }
                }
            }
        }

        public bool SelectedJobs
        {
            get => !AllJobs;
            set
            {
                // Setting SelectedJobs false turns AllJobs on and so clears Job.
                AllJobs = !value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedJobs)));
            }
        }

        private bool _checkjob;
        public bool CheckJob
        {
            get => _checkjob;
            set
            {
                _checkjob = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CheckJob)));
            }
        }
        public bool CheckConsolidate { get; set; }
        public bool CheckSlipNote { get; set; }
        public bool All { get; set; }
        public bool None { get; set; }
        public SlipStatus SlipStatus { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}

/*
 * Backs the termination details card. It holds the card's termination record and supplies the
 * termination method choices as enum values paired with display text localised for the current
 * product profile.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Cards.EmployeePayroll
{
    /// <summary>
    /// TerminationDetailsController for the Termination Details Card
    /// </summary>
    public class TerminationDetailsController : BaseController
    {
        /// <summary>
        /// Gets or sets the data record.
        /// </summary>
        /// <value>
        /// The data record.
        /// </value>
        private UITerminationDetails _dataRecord;
        /// <summary>
        /// Exposes the backing field directly, with no validation or change notification, so null
        /// is stored as given.
        /// </summary>
        public UITerminationDetails DataRecord
        {
            get { return _dataRecord; }
            set { _dataRecord = value; }
        }

        /// <summary>
        /// Gets the termination methods.
        /// </summary>
        /// <returns>A list of termination methods available</returns>
        public List<KeyValuePair<EmployeeTerminationMethod, string>> GetTerminationMethods()
        {
            // Builds a new list on every call in a fixed order: NotTerminated, then Resigned,
            // Dismissed and Redundancy. Each label is localised at call time, so a change of
            // product profile shows in the next call.
            return new List<KeyValuePair<EmployeeTerminationMethod, string>>
            {
                new KeyValuePair<EmployeeTerminationMethod, string>(EmployeeTerminationMethod.NotTerminated,
                    EmployeeTerminationMethod.NotTerminated.GetLocalisedText(this.ProductProfile)),
                new KeyValuePair<EmployeeTerminationMethod, string>(EmployeeTerminationMethod.Resigned,
                    EmployeeTerminationMethod.Resigned.GetLocalisedText(this.ProductProfile)),
                new KeyValuePair<EmployeeTerminationMethod, string>(EmployeeTerminationMethod.Dismissed,
                    EmployeeTerminationMethod.Dismissed.GetLocalisedText(this.ProductProfile)),
                new KeyValuePair<EmployeeTerminationMethod, string>(EmployeeTerminationMethod.Redundancy,
                    EmployeeTerminationMethod.Redundancy.GetLocalisedText(this.ProductProfile))
            };
        }

    }
}

/*
 * Sends chosen company information to a linked accountant and reports progress through an event.
 * It also checks an entity id and whether a date passes a financial-date check.
 */
using System;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.SendToAccountant
{
    /// <summary>Sends the packed company file to the accountant's online portal.</summary>
    public interface ISendToAccountantService : IServiceBase
    {
        /// <summary>
        /// Subscribe before calling SendToAccountant to receive percent-complete updates while it
        /// runs.
        /// </summary>
        event SendToAccountantProgress SendToAccountantProgress;
        /// <summary>
        /// The arguments match the fields of ISendToAccountantSettings, but accountantCardId is a
        /// plain int, while the settings hold a nullable one.
        /// </summary>
        void SendToAccountant(SendToAccountantAction action, SendToAccountantOption informationRequired, int selectedFY, int startReportingMonth, int endReportingMonth,
            bool is13Period, int accountantCardId, IBASLinkOptions basLinkOptions, int totalBASCount, bool isBasGenerated, string myeFileName);
        /// <summary>
        /// Returns a bool, so the caller learns only success or failure.
        /// </summary>
        bool CheckAndGenerateAoEntityId();
        /// <summary>
        /// The date may be null; the result is a bool.
        /// </summary>
        bool CheckFinancialDateValidation(DateTime? sectionDate);
    }
}

using System;
using System.IO;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.BASLink
{
    /// <summary>Builds the activity statement file from the GST of the recorded sales and purchases.</summary>
    public interface IBASLinkService : IServiceBase
    {
        /// <summary>The annual and not-annual form keys the user chooses between at year end; empty when there is no choice.</summary>
        int[] GetFormSelectionChoices(IBASLinkOptions options);

        /// <summary>Writes the figures of each month from dateFrom to dateTo (null: the current financial year) to output.</summary>
        void CreateBASLinkFile(IBASLinkOptions options, int selectedFormId, DateTime? dateFrom, Stream output, DateTime? dateTo);
    }
}

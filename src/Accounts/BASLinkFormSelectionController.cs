/*
 * Supplies texts for a BAS form choice between an annual option and a non-annual option, with one
 * pair of option codes per form number. GetChoicesExplanation reads forms[0] as the annual code
 * and forms[1] as the non-annual code and returns the matching localised explanation.
 * GetChoicesDescription returns the labels for whichever codes are passed.
 */
using System.Collections.Generic;
using System.Linq;

using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
    public class BASLinkFormSelectionController : BaseController
    {
        /// <summary>
        /// Codes pair up: each odd value is an annual option and the next even value is its
        /// non-annual partner, for example 1 and 2.
        /// </summary>
        private const int KD0_14200_ANNUAL = 1;
        private const int KD0_14200_NOT_ANNUAL = 2;

        private const int KD0_14201_ANNUAL = 3;
        private const int KD0_14201_NOT_ANNUAL = 4;

        private const int KD3_14202_ANNUAL = 5;
        private const int KD3_14202_NOT_ANNUAL = 6;

        private const int KD0_14203_ANNUAL = 7;
        private const int KD0_14203_NOT_ANNUAL = 8;

        /// <summary>
        /// A new dictionary is built on every read. Some forms share label texts, so a label alone
        /// does not identify the form. An ampersand marks the letter that follows as the access
        /// key.
        /// </summary>
        private IDictionary<int, string> AllOptions
        {
            get
            {
                return new Dictionary<int, string>
                {
                    { KD0_14200_ANNUAL, "Prepare a&nnual GST information report" },
                    { KD0_14200_NOT_ANNUAL, "Prepare &fourth quarter BAS return" },

                    { KD0_14201_ANNUAL, "Prepare a&nnual GST return" },
                    { KD0_14201_NOT_ANNUAL, "Prepare &fourth quarter BAS return" },
                    
                    { KD3_14202_ANNUAL, "Prepare a&nnual IAS" },
                    { KD3_14202_NOT_ANNUAL, "Prepare &final IAS return" },

                    { KD0_14203_ANNUAL, "Prepare a&nnual GST return" },
                    { KD0_14203_NOT_ANNUAL, "Prepare &final IAS return" }
                };
            }
        }

        /// <summary>
        /// Needs at least two elements, or the indexing throws. Each pair matches at most one
        /// check. An unmatched pair, such as {1, 4} or the reversed {2, 1}, returns the empty
        /// string.
        /// </summary>
        public string GetChoicesExplanation(int[] forms)
        {
            string explanation = string.Empty;

            int annual = forms[0];
            int notAnnual = forms[1];

            // KD0-14200
            if (annual == KD0_14200_ANNUAL && notAnnual == KD0_14200_NOT_ANNUAL)
                explanation = Languages.BASLink_FormSelection_KD0_14200;
            // KD0-14201
            if (annual == KD0_14201_ANNUAL && notAnnual == KD0_14201_NOT_ANNUAL)
                explanation = Languages.BASLink_FormSelection_KD0_14201;
            // KD3-14202
            if (annual == KD3_14202_ANNUAL && notAnnual == KD3_14202_NOT_ANNUAL)
                explanation = Languages.BASLink_FormSelection_KD3_14202;
            // KD0-14203
            if (annual == KD0_14203_ANNUAL && notAnnual == KD0_14203_NOT_ANNUAL)
                explanation = Languages.BASLink_FormSelection_KD0_14203;

            return explanation;
        }

        public IDictionary<int, string> GetChoicesDescription(int[] forms)
        {
            // Codes not in AllOptions are dropped, and a repeated code gives a single entry. For
            // example, {5, 6, 9} yields only the two IAS labels.
            return AllOptions.Where(opt => forms.Contains(opt.Key)).ToDictionary(k => k.Key, v => v.Value);
        }

    }
}

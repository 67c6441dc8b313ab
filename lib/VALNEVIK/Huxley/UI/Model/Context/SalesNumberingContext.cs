/*
 * Lets the screen edit sales numbering. GetNewContainerObject puts the setting and each sequence's
 * type and next number into new objects, so edits reach the settings record only when
 * SaveContainer writes them back and calls Database.Save.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>Sales numbering, kept in the settings record: one shared next number, or one for each kind of sale.</summary>
    public class SalesNumberingContext : ContainerProcessContext<ISalesNumberingContainer>, ISalesNumberingContext
    {
        public SalesNumberingContext(IUIContext session) : base(session)
        {
        }

        public ProductCode ProductCode => ProductProfile.ProductCode;

        public ISalesNumberingContainer GetNewContainerObject()
        {
            Container = new SalesNumberingContainer
            {
                UseSeparateNumbering = Settings.UseSeparateSalesNumbering,
                Sequences = Settings.SalesSequences.Select(s => (ISalesSequence)new SalesSequence { Type = s.Type, DisplayID = s.DisplayID }).ToList()
            };
            return Container;
        }

        /// <summary>Each next number needs a number at its end to count on from.</summary>
        protected override object SaveContainer(ISalesNumberingContainer container)
        {
            // The check covers every sequence before anything is written, so one bad entry refuses
            // the whole save: "INV00042" passes, while "INV-" or an empty value fails.
            if (container.Sequences.Any(s => string.IsNullOrEmpty(s.DisplayID) || !Regex.IsMatch(s.DisplayID, @"\d$")))
            {
                throw new HuxleyValidationException(new[] { new ValidationResult(Severity.Error, "DisplayID", "A next number must end in a digit.") });
            }
            Settings.UseSeparateSalesNumbering = container.UseSeparateNumbering;
            foreach (var sequence in container.Sequences)
            {
                // Sequences are matched to the settings by Type, and First throws
                // InvalidOperationException for a type the settings do not hold.
                Settings.SalesSequences.First(s => s.Type == sequence.Type).DisplayID = sequence.DisplayID;
            }
            Database.Save();
            return container;
        }
    }
}

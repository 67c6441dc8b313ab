/*
 * Validates comment text so each stored comment is non-blank and differs from every other,
 * ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Stores comment records in the company file.</summary>
    public class CommentService : StoreService<IComment, Comment>, ICommentService
    {
        public CommentService(CompanyFileDatabase database) : base(database)
        {
        }

        protected override IEnumerable<IValidationResult> Validate(IComment item)
        {
            // The duplicate test runs only on non-blank text. It ignores case under the current
            // culture, so "Thank you" clashes with "THANK YOU", and it skips the comment's own
            // record by Id.
            if (string.IsNullOrWhiteSpace(item.Description))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Description), "The comment is required.");
            }
            else if (Records.Any(r => r.Id != item.Id && string.Equals(r.Description, item.Description, StringComparison.CurrentCultureIgnoreCase)))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Description), "This comment exists already.");
            }
        }
    }
}

/*
 * Copies the given tags into its own list at construction, so later changes to the source do not
 * reach it; a null argument throws.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public class IdentifierContainer : IIdentifierContainer
    {
        public IdentifierContainer(IEnumerable<ITag> tags)
        {
            IdentifierList = new List<ITag>(tags);
        }

        public IList<ITag> IdentifierList { get; }
    }
}

/*
 * Serves card tags through StoreService. Every read first makes sure the system tags exist. Those
 * tags are created and saved the first time GetAllItems or GetItemById is called on a company file
 * that lacks them.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Card identifiers: the letters A to Z are system tags every company file has, made when first asked for.</summary>
    public class TagService : StoreService<ITag, Tag>, ITagService
    {
        public TagService(CompanyFileDatabase database) : base(database)
        {
        }

        public override IEnumerable<ITag> GetAllItems()
        {
            EnsureSystemTags();
            return base.GetAllItems();
        }

        public override ITag GetItemById(int id)
        {
            EnsureSystemTags();
            return base.GetItemById(id);
        }

        private void EnsureSystemTags()
        {
            // Only a record with IsSystem set counts. A user tag named "A" does not stop the
            // system tag "A" from being added.
            var missing = Enumerable.Range('A', 26).Select(c => ((char)c).ToString()).Where(n => !Records.Any(r => r.IsSystem && r.Name == n)).ToList();
            foreach (var name in missing)
            {
                // Each new tag draws its own id from Database.NextId, so the tags added in one
                // pass get distinct ids.
                Records.Add(new Tag { Id = Database.NextId<Tag>(), Name = name, IsSystem = true });
            }
            // Saving only happens when something was added, so ordinary reads write nothing.
            if (missing.Count > 0)
            {
                Database.Save();
            }
        }
    }
}

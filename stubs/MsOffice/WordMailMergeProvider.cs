// Stand-in for mail merging through Microsoft Word, which can't be had here: Word is never
// found, so a merge is refused.
using System.Collections.Generic;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.MsOffice.Integration.MailMerge;

namespace VALNEVIK.Huxley.MsOffice.Integration
{
    public class WordMailMergeProvider : IMailMergeProvider
    {
        public MailMergeJobSetting GetMailMergeJobSetting()
        {
            return new MailMergeJobSetting();
        }

        public bool PerformMailMerge(IEnumerable<IMailMergeData> data, IMailMergeJobSetting setting)
        {
            throw new HuxleyApplicationException(ExceptionCodes.WordNotFound);
        }
    }
}

using System.Collections.Generic;

namespace VALNEVIK.Huxley.MsOffice.Integration.MailMerge
{
    /// <summary>Merges records into a letter template with a word processor.</summary>
    public interface IMailMergeProvider
    {
        MailMergeJobSetting GetMailMergeJobSetting();
        bool PerformMailMerge(IEnumerable<IMailMergeData> data, IMailMergeJobSetting setting);
    }
}

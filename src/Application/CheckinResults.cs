/*
 * Carries one check-in's state between steps: ids, local path, conflict flag, mode, and whether to
 * open the online file.
 */
using System;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    public class CheckinResults
    {
        public bool OpenLiveFile { get; set; }
        public Guid OnlineCompanyFileId { get; set; }
        public string LocalFilePath { get; set; }
        public bool RevisionConflicts { get; set; }
        public CheckinMode CheckinMode { get; set; }
    }
}

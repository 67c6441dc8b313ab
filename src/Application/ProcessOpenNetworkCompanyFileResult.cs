/*
 * Holds the outcome of processing a network company file open: upgrade flags, the version to open
 * in and an action.
 */
using System;

namespace VALNEVIK.Huxley.UI.Controllers.Application
    {
    public class ProcessOpenNetworkCompanyFileResult
        {
        public bool FileIsUpgradableInCurrentVersion;
        public bool FileRequiresUpgrade;
        public Version OpenInVersion;
        public ProcessOpenNetworkCompanyFileAction ProcessOpenNetworkCompanyFileAction;
        }
    }

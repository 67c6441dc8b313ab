/*
 * Refreshes the caches a newly opened company file needs. These are the file's accounting
 * properties and, through a context it creates and disposes, the company settings and the company
 * and user preferences.
 */
using System;
using System.Threading.Tasks;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.ViewLogic
{
    /// <summary>Reads what the first screens of a file just opened need into its caches, once, until disposed.</summary>
    public class CompanyFileLoader : IDisposable
    {
        private readonly IUICompanyFile _companyFile;
        private bool _disposed;

        public CompanyFileLoader(IUICompanyFile companyFile)
        {
            _companyFile = companyFile;
        }

        public Task Run(Func<IUIContext> createContext)
        {
            if (_disposed || _companyFile == null)
            {
                // After Dispose, or when there is no file, nothing is refreshed. The work runs
                // synchronously on the caller's thread, so the returned task is always already
                // complete.
                return Task.CompletedTask;
            }
            _companyFile.RefreshCache(SetType.AccountingProperty);
            using (var context = createContext())
            {
                context.RefreshCache(SetType.CompanySettings, SetType.CompanyPreferences, SetType.UserPreferences);
            }
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            _disposed = true;
        }
    }
}

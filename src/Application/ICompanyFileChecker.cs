/*
 * Contract for one licence check: IsMatch decides whether the checker applies to a licence, and
 * Check runs it.
 */
using System;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    public interface ICompanyFileChecker
    {
        bool IsMatch(IUICompanyFileLicence license);

        bool Check(IUICompanyFileLicence license, Func<bool> markFileReadOnly, IMessageBoxAlert messageBoxAlert);
    }
}

// Stand-in for the pages of the online web application that the program opens in the browser for a
// company file (its address, the setting ValnevikAppUrl, then "#/au/<file id>/<page>"), which can't
// be had here. A page whose work is a sign-up is treated as a sign-in: opened, it signs in the user
// online (the sign-in stand-in's dialog when nobody is signed in) and does the sign-up with that
// user's token at the service's replacement, which keeps it. Served: the pay super settings page
// (the clearing house's sign-up and agreement). Any other address opens in the browser.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;

namespace VALNEVIK.Huxley.Utilities.Online
{
    public static class WebAppPages
    {
        private static readonly Regex FilePage = new Regex("#/au/(?<file>[0-9a-fA-F-]{36})/(?<page>.+)$");

        /// <summary>The pages served here: what each does for the file, with the token of the user signed in.</summary>
        private static readonly Dictionary<string, Func<string, Guid, bool>> Pages = new Dictionary<string, Func<string, Guid, bool>>
        {
            { "payrollSettings?tab=superPayments", (token, file) => MSuperService.SignUp(token, file) },
        };

        /// <summary>Whether the address is a page served here; if so, the page has done its work.</summary>
        public static bool Open(string url)
        {
            var match = FilePage.Match(url ?? string.Empty);
            if (!match.Success || !Pages.TryGetValue(match.Groups["page"].Value, out var page))
            {
                return false;
            }
            IdamClient.Instance.Login(true, null);
            page(IdamClient.Instance.GetTokenInfo()?.AccessToken.SessionToken, Guid.Parse(match.Groups["file"].Value));
            return true;
        }
    }
}

/*
 * Parses query strings into name and value pairs, and reads an enum value or a page tab from them.
 * ParseQueryString builds the dictionary that ParseEnum and ParsePageTab read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;

namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
    public class WebBrowserHelper
    {
        public static Dictionary<string, string> ParseQueryString(string queryString)
        {
            const string contentDelimiter = "=";
            const string entryDelimiter = "&";

            var index = queryString.IndexOf("?", StringComparison.InvariantCulture);
            // Text up to and including the first "?" is dropped, so "page?a=1" keeps only "a=1".
            if (index >= 0)
            {
                queryString = queryString.Substring(index + 1);
            }

            // Splits entries on "&" and each entry on "=". So "a=1&b&c=&d=2=3" keeps only a=1,
            // because b has no "=", c has an empty value and d has two "=".
            var entries = queryString.Split(entryDelimiter.ToCharArray());
            var params1 = new Dictionary<string, string>();

            foreach (var entr in entries)
            {
                var paramAndValue = entr.Split(contentDelimiter.ToCharArray());

                if (paramAndValue.Count() == 2 &&
                    !string.IsNullOrEmpty(paramAndValue[0]) &&
                    !string.IsNullOrEmpty(paramAndValue[1]))
                {
                    // Add throws ArgumentException on a repeated name, as in "a=1&a=2".
                    params1.Add(paramAndValue[0], paramAndValue[1]);
                }
            }

            return params1;
        }

        public static T ParseEnum<T>(Dictionary<string, string> queryDictionary)
        {
            try
            {
                // The query key must be the enum type's name, so a PreferencesTabOptions value is
                // read from key "PreferencesTabOptions".
                var parameterName = typeof(T).Name;
                string enumString;
                // The exact-case key is tried first. Otherwise keys are compared in lower case,
                // and the last match wins.
                if (!queryDictionary.TryGetValue(parameterName, out enumString) || string.IsNullOrEmpty(enumString))
                {
                    foreach (var p in queryDictionary)
                    {
                        if (p.Key.ToLower() == parameterName.ToLower())
                        {
                            enumString = p.Value;
                        }    
                    }
                }

                if (string.IsNullOrEmpty(enumString))
                {
                    // A missing or empty value throws instead of returning a default.
                    throw new HuxleyApplicationException(ExceptionCodes.EmptyArgument, string.Format("WebBrowserHelper.ParseEnum(): Invalid enumValueString for the {0} enum.", parameterName));
                }

                // Parsing ignores case. A value that names no member throws ArgumentException,
                // which is rethrown unchanged.
                return (T)Enum.Parse(typeof(T), enumString, true);
            }
            catch (ArgumentException)
            {
                throw;
            }
        }

        public static string ParsePageTab(Dictionary<string, string> queryDictionary)
        {
            // The key must be exactly "pagetab" in lower case, and a missing key throws
            // KeyNotFoundException.
            return queryDictionary["pagetab"];
        }
    }
}

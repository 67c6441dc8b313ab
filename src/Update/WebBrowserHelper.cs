/*
 * Parses browser query strings into a key-value dictionary, and reads an enum value or the page
 * tab from that dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;

namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    public class WebBrowserHelper
    {
        /// <summary>
        /// Text up to and including the first '?' is dropped, so "page?a=1" keeps only "a=1".
        /// </summary>
        public static Dictionary<string, string> ParseQueryString(string queryString)
        {
            // Get rid of anything up to '?'.
            int index = queryString.IndexOf("?", StringComparison.InvariantCulture);
            if (index >= 0)
            {
                queryString = queryString.Substring(index + 1);
            }

            var splitStrings = queryString.Split('&');
            var results = new Dictionary<string, string>();

            foreach (var splitString in splitStrings)
            {
                var splitByEquals = splitString.Split('=');
                // Pairs must split into exactly two non-empty parts, so for "a=1&b=&c=2=3" only
                // a=1 is kept.
                if (splitByEquals.Count() == 2 && !string.IsNullOrEmpty(splitByEquals[0]) && !string.IsNullOrEmpty(splitByEquals[1]))
                {
                    // Add throws ArgumentException on a repeated key, so "a=1&a=2" fails. Key
                    // matching here is case-sensitive.
                    results.Add(splitByEquals[0], splitByEquals[1]);
                }
            }

            return results;
        }

        public static T ParseEnum<T>(Dictionary<string, string> queryDictionary)
        {
            try
            {
                // The enum's type name is the key. An exact match is tried first, then a
                // case-insensitive scan in which the last matching key wins.
                string enumName = typeof(T).Name;

                string enumValueString;
                bool foundKey = queryDictionary.TryGetValue(enumName, out enumValueString);
                if (!foundKey || string.IsNullOrEmpty(enumValueString))
                {
                    foreach (var pair in queryDictionary)
                    {
                        if (pair.Key.ToLower() == enumName.ToLower())
                            enumValueString = pair.Value;
                    }
                    // Neither lookup gave a value, so the missing key becomes a
                    // HuxleyApplicationException.
                    if (string.IsNullOrEmpty(enumValueString))
                        throw new HuxleyApplicationException(ExceptionCodes.InitialisationFailed, string.Format("WebBrowserHelper.ParseEnum(): Invalid enumValueString for the {0} enum.", enumName), new object[0]);
                }

                // Enum.Parse ignores case and throws ArgumentException for an unknown name, which
                // the catch rethrows unchanged.
                T result = (T)Enum.Parse(typeof(T), enumValueString, true);
                return result;
            }
            catch (ArgumentException)
            {
                throw;
            }
        }

        public static string ParsePageTab(Dictionary<string, string> queryDictionary)
        {
            // The lowercase key "pagetab" must match exactly; the indexer throws
            // KeyNotFoundException when it is absent.
            string result = queryDictionary["pagetab"];
            return result;
        }
    }
}

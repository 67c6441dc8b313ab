// Shared by the working replacements of the online servers (online company files, lodgements, super
// batches, payments, notifications): the folder of this machine where they keep what the program
// sends them, and the tokens the sign-in stand-in issues, which they accept.
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.IO;

namespace VALNEVIK.Huxley.Utilities.Online
{
    public static class OnlineServerFolder
    {
        private static readonly ConcurrentDictionary<string, string> Tokens = new ConcurrentDictionary<string, string>();
        private static string _path;

        /// <summary>The folder: the setting OnlineServerFolder, else Huxley/Online in the user's application data.</summary>
        public static string Path
        {
            get => _path ?? ConfigurationManager.AppSettings["OnlineServerFolder"]
                ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Huxley", "Online");
            set => _path = value;
        }

        /// <summary>A folder of one server's within the folder, made when missing.</summary>
        public static string For(string server)
        {
            return Directory.CreateDirectory(System.IO.Path.Combine(Path, server)).FullName;
        }

        /// <summary>Signs in the user who gives a name and answers a new token; an empty name is refused with null.</summary>
        public static string SignIn(string userName)
        {
            if (string.IsNullOrWhiteSpace(userName))
            {
                return null;
            }
            var token = Guid.NewGuid().ToString("N");
            Tokens[token] = userName.Trim();
            return token;
        }

        /// <summary>The user a token was issued to; null for a token not issued or ended.</summary>
        public static string UserOf(string token)
        {
            return token != null && Tokens.TryGetValue(token, out var user) ? user : null;
        }

        public static bool Accepts(string token) => UserOf(token) != null;

        public static void SignOut(string token)
        {
            if (token != null)
            {
                Tokens.TryRemove(token, out _);
            }
        }
    }
}

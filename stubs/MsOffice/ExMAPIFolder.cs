// Stand-in for the desktop mail program's contact folders, which can't be had here: the default
// contacts folder is a folder in the user's data folder, holding its contacts in contacts.json and
// each folder under it as a folder of its own.
using System;
using System.IO;

namespace VALNEVIK.Huxley.MsOffice.Integration.ExOutlook
{
    public class ExMAPIFolder : IExMAPIFolder
    {
        /// <summary>Where the default contacts folder is kept.</summary>
        public static string ContactsPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Huxley", "Contacts");

        private readonly string _path;

        public ExMAPIFolder() : this(ContactsPath)
        {
        }

        private ExMAPIFolder(string path)
        {
            _path = path;
        }

        public string Name => Path.GetFileName(_path);

        public IExItems Items => new ExItems(Path.Combine(_path, "contacts.json"));

        public IExMAPIFolder GetFolder(string name) => Directory.Exists(Path.Combine(_path, name)) ? new ExMAPIFolder(Path.Combine(_path, name)) : null;

        public IExMAPIFolder AddFolder(string name) => new ExMAPIFolder(Directory.CreateDirectory(Path.Combine(_path, name)).FullName);
    }
}

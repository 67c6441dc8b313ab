// Stand-in for the contacts of one of the desktop mail program's contact folders: read from the
// folder's contacts.json; a contact saved is written back over the one of the same entry id.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace VALNEVIK.Huxley.MsOffice.Integration.ExOutlook
{
    public class ExItems : IExItems
    {
        private readonly string _file;
        private readonly List<ExContactItem> _contacts;

        public ExItems(string file)
        {
            _file = file;
            _contacts = Read(file);
            _contacts.ForEach(c => c.File = file);
        }

        public int Count => _contacts.Count;

        public IExContactItem Add() => new ExContactItem { File = _file };

        public IEnumerator<IExContactItem> GetEnumerator() => _contacts.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private static List<ExContactItem> Read(string file) => File.Exists(file) ? JsonConvert.DeserializeObject<List<ExContactItem>>(File.ReadAllText(file)) : new List<ExContactItem>();

        internal static void Save(ExContactItem contact)
        {
            var contacts = Read(contact.File);
            contacts.RemoveAll(c => c.EntryID == contact.EntryID);
            contacts.Add(contact);
            Directory.CreateDirectory(Path.GetDirectoryName(contact.File));
            File.WriteAllText(contact.File, JsonConvert.SerializeObject(contacts, Formatting.Indented));
        }
    }
}

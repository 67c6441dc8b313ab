// Working replacement of the online service that gives each company file an e-mail address that
// documents can be sent to for its in tray, which can't be had here: it keeps each file's address
// in its folder of this machine (OnlineServerFolder.For("InTray"), addresses.json), gives a file
// its address once and a new one when it is renewed. No mail reaches these addresses here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using VALNEVIK.Huxley.Utilities.Online;

namespace VALNEVIK.Huxley.Stubs
{
    public class InTrayEmailService
    {
        private static string File => Path.Combine(OnlineServerFolder.For("InTray"), "addresses.json");

        /// <summary>The file's address, made the first time it is asked for.</summary>
        public string GetAddress(Guid companyFileId, string companyFileName)
        {
            var addresses = Read();
            return addresses.TryGetValue(companyFileId, out var address) ? address : RenewAddress(companyFileId, companyFileName);
        }

        /// <summary>A new address for the file in place of the old one.</summary>
        public string RenewAddress(Guid companyFileId, string companyFileName)
        {
            var addresses = Read();
            var name = new string(companyFileName.ToLowerInvariant().Where(char.IsLetterOrDigit).ToArray());
            addresses[companyFileId] = name + "." + Guid.NewGuid().ToString("N").Substring(0, 8) + "@intray.huxley.invalid";
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(addresses, Formatting.Indented));
            return addresses[companyFileId];
        }

        private static Dictionary<Guid, string> Read() => System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Dictionary<Guid, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<Guid, string>();
    }
}

// Working replacement of the accountant's online portal, which takes a packed company file for a linked
// accountant and can't be had here: it keeps each packed file sent under OnlineServerFolder, in
// AccountantPortal/<the company's entity id>/<the accountant's card id>/, where the accountant finds it.
using System.IO;
using VALNEVIK.Huxley.Utilities.Online;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class AccountantPortalClient
    {
        /// <summary>Keeps a copy of the packed file for the accountant, over any earlier one of that name.</summary>
        public void Send(string entityId, int accountantCardId, string packedFilePath)
        {
            var folder = Directory.CreateDirectory(Path.Combine(OnlineServerFolder.For("AccountantPortal"), entityId, accountantCardId.ToString())).FullName;
            File.Copy(packedFilePath, Path.Combine(folder, Path.GetFileName(packedFilePath)), true);
        }
    }
}

/*
 * Bindable list of in-tray document facades that can drop documents by id.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InTray
{
    public class UIDocumentList : UIModelList<UIDocument, IDocument>
    {
        public void RemoveDocument(string documentId)
        {
            // Takes a snapshot with ToList so that removing items does not change the list while
            // it is being enumerated; every match is removed.
            foreach (var document in this.Where(d => d.DocumentId == documentId).ToList())
            {
                Remove(document);
            }
        }
    }
}

/*
 * The kinds of library entry. UILibraryItem's list constructor only ever sets Folder or File.
 */
namespace VALNEVIK.Huxley.UI.Model.Facades.Library
{
    public enum LibraryItemType
    {
        Root,
        OpenFolderReference,
        MyNetwork,
        Folder,
        File,
        CompanyFile
    }
}

/*
 * The states a company file can be in, as held in UILibraryItem.CompanyFileStatus.
 */
namespace VALNEVIK.Huxley.UI.Model.Facades.Library
{
    public enum CompanyFileStatus
    {
        Active,
        Upgrading,
        Maintenance
    }
}

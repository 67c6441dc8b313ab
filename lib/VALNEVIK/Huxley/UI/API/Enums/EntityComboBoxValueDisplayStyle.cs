/*
 * Choices for which of an entity's fields a combo box shows as its value.
 */
namespace VALNEVIK.Huxley.UI.API.Enums
{
    public enum EntityComboBoxValueDisplayStyle
    {
        All,
        Code,
        Description,
        Name,
        NameOnly,
        IdentifierThenName,
    }
}

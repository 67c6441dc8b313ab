/*
 * Card lookup search modes. ALL and All are separate members with different values.
 */
namespace VALNEVIK.Huxley.UI.API.Enums
{
    public enum CardLookupSearchType
    {
        ALL,
        All,
        Accounts,
        CardSearchTypeCompleteList,
    }
}

/*
 * Names ten subscription states whose integers follow declaration order, from Active as 0 to
 * FullyEntitledExceedsDataFileSize as 9.
 */
namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>The state of a company file's online subscription.</summary>
    public enum EntitlementStatus
    {
        /// <summary>
        /// Inserting or reordering a member changes the integer value of every member after it.
        /// </summary>
        Active,
        EntitledForFreeSubscription,
        InArrears,
        InDefaulted,
        Expired,
        Cancelled,
        PartlyEntitled,
        FullyEntitled,
        FullyEntitledExceedsUsers,
        FullyEntitledExceedsDataFileSize
    }
}

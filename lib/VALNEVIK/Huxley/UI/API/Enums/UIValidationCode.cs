/*
 * Numeric reasons for a UI validation result, counting up from None at zero.
 */
namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>The area of the program a validation result comes from.</summary>
    public enum UIValidationCode
    {
        None,
        BankingError,
        Required,
        ValueCannotBeBlank,
        UIPOReceiveItemMustSpecificItem,
        UIPOReceiveItemMustContainLineWithQuantity,
        UIPOReceiveItemEntireOrderAlreadyReceived,
        UIPOReceiveItemReceiveMoreItems,
        UIPOReceiveItemReceiveMoreItemsOnReversal,
        UIPOReceiveItemCannotReceiveNegativeAmount,
        /// <summary>
        /// ControlRequired and RequiredField are aliases that share Required's value, so
        /// comparisons cannot tell them apart and ToString may return any of the three names.
        /// </summary>
        ControlRequired = Required,
        RequiredField = Required
    }
}

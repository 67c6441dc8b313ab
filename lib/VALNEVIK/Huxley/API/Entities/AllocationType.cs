namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>How the part of pay sent to an account is worked out: a set amount, a percentage of the net pay, or what is left.</summary>
    public enum AllocationType
    {
        Amount,
        Formula,
        WhatIsLeft,
        Percent = Formula,
        Percentage = Formula,
        FixedAmount = Amount
    }
}

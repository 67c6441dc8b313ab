namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>Where an employer pays payroll tax: each state or territory, or nationally.</summary>
    public enum StateAndTerritory
    {
        NationalEmployee,
        NewSouthWales,
        Victoria,
        Queensland,
        WesternAustralia,
        SouthAustralia,
        Tasmania,
        AustralianCapitalTerritory,
    }
}

namespace VALNEVIK.Huxley.UI.Controllers.ImportExport
{
    /// <summary>Why an import's choices or its matched columns are refused.</summary>
    public enum ValidationCodes
    {
        ImportTypesRequired = 3001,
        ImportFileNotFound,
        MappedPropertiesMustBeSet,
        AtLeastOneOfTheMappedPropertiesNeedsToBeSet,
        OnlyOneOfTheMappedPropertiesCanBeSet
    }
}

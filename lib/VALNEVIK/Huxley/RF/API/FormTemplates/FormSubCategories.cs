namespace VALNEVIK.Huxley.RF.API.FormTemplates
{
    /// <summary>The kinds of printed form; a user's chosen form is kept under the kind's name.</summary>
    public enum FormSubCategories
    {
        None,
        Undefined,
        Items,
        Labour,
        Contractor,
        Professional,
        ItemForKit,
        Service,
        Item,
        PrintOverDueStatements,
        PrintBriefStatements,
        StatementReportLayout,
        CustomerStatementReportLayout,
        Statement,
        SupplierStatement
    }
}

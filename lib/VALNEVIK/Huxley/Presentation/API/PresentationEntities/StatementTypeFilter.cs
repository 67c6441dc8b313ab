namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>The kinds of statement: layouts (none, customer), printed (brief, overdue) and e-mailed (customers, suppliers).</summary>
    public enum StatementTypeFilter
    {
        None,
        CusomerStatement,
        Brief,
        OverDue,
        Customers,
        Suppliers
    }
}

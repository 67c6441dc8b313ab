namespace VALNEVIK.Huxley.UI.API.Enums
{
    public enum CardSearchType
    {
        All = 0,
        Customer,
        Supplier,
        Employee,
        Personal,
        Customers,
        Suppliers,
        Employees,
        CustomersAndSuppliers,
        OtherContact,
        CstEmployee,
        CstPersonal,
        TaxAgency,
        Salesperson,
        CardId,
        Email,
        InvoiceNumber,
        EmployeePayrollId,
        Number,
        Job,
        Project,
        Location,
        Ledger,
        Inventory,
        InventoryAndLedger,
        NoSearch
    }
}

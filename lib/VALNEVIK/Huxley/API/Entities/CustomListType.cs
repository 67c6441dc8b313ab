/*
 * Lists the kinds a custom list can classify. The members after TFN are aliases that share earlier
 * values rather than new kinds.
 */
namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>What a custom list classifies: cards of a kind, or items.</summary>
    public enum CustomListType
    {
        /// <summary>
        /// Values count up from zero in declared order, so inserting a member shifts every later
        /// value.
        /// </summary>
        None,
        Customer,
        Supplier,
        Employee,
        Personal,
        Item,
        Custom1,
        Job,
        Project,
        Salesperson,
        ChequeTX,
        EFTCrossEntry,
        ESA,
        TFN,
        /// <summary>
        /// These aliases reuse the Customer, Supplier, Employee and Personal values, so a switch
        /// can list only one name per value, and ToString may print either name.
        /// </summary>
        CustomerCustomList = Customer,
        SupplierCustomList = Supplier,
        EmployeeCustomList = Employee,
        PersonalCustomList = Personal,
        CstEmployee = Employee,
        CstPersonal = Personal,
        EmployeeDetails = Employee,
    }
}

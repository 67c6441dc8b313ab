namespace VALNEVIK.Huxley.API.Enums
{
    public enum SystemEntitlementId
    {
        None,
        AccessCustomerCardsEvenIfRestricted,
        AccessEmployeeCardsEvenIfRestricted,
        AccessPersonalCardsEvenIfRestricted,
        AccessSupplierCardsEvenIfRestricted,
        AllCardMaintenance,
        AllCardsAccess,
        AllChangeCardFile,
        CardFileActions,
        ManageTimeBilling,
        ShowItemHistoryTab,
        SeeHistoryRecords
    }
}

namespace VALNEVIK.Huxley.API.Enums
{
    public enum SystemEntitlementId
    {
        None,
        SeeHistoryRecords,
        AccessCustomerCardsEvenIfRestricted,
        AccessEmployeeCardsEvenIfRestricted,
        AccessPersonalCardsEvenIfRestricted,
        AccessSupplierCardsEvenIfRestricted,
        AllCardMaintenance,
        AllCardsAccess,
        AllChangeCardFile,
        CardFileActions,
        ManageTimeBilling,
        ShowItemHistoryTab
    }
}

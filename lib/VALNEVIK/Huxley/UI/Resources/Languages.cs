namespace VALNEVIK.Huxley.UI.Resources
{
    /// <summary>The program's English text.</summary>
    public static class Languages
    {
        public static string AccountDetailLinkedAccount_None => "None";
        public static string AccountDetail_DefaultAccountName => "New Account";
        public static string ActivityDetail_DefaultName => "New Activity";
        public static string Authenticate_MisMatchingClientCloudVersion => "This version of the program can no longer open online company files. Get the latest version to continue.";
        public static string Authenticate_MisMatchingClientCloudVersion_Title => "Update required";
        public static string BASLink_FormSelection_KD0_14200 => "Choose whether to prepare the annual GST information report or the fourth quarter activity statement.";
        public static string BASLink_FormSelection_KD0_14201 => "Choose whether to prepare the annual GST return or the fourth quarter activity statement.";
        public static string BASLink_FormSelection_KD0_14203 => "Choose whether to prepare the annual GST return or the final instalment return.";
        public static string BASLink_FormSelection_KD3_14202 => "Choose whether to prepare the annual instalment activity statement or the final instalment return.";
        public static string BusinessInsights_AgedPayables_AgeingMethod_DaysOverdueUsingInvoiceTerms => "Days overdue, using invoice terms";
        public static string BusinessInsights_AgedPayables_AgeingMethod_DaysOverdueUsingPurchaseTerms => "Days overdue, using purchase terms";
        public static string BusinessInsights_AgedPayables_AgeingMethod_NumOfDaysSinceInvoiceDate => "Number of days since invoice date";
        public static string BusinessInsights_AgedPayables_AgeingMethod_NumOfDaysSincePODate => "Number of days since purchase date";
        public static string CardDetail_SellingPrice_ItemPriceLevel_Base => "Base Selling Price";
        public static string CategoryDetail_DefaultName => "New Category";
        public static string CloudSignIn_LoginError => "The email address or password is incorrect.";
        public static string CloudSignIn_LoginError_Title => "Unable to sign in";
        public static string CloudSignIn_UserAccountLocked => "Your account is locked. Try again in {0} minutes.";
        public static string Cloud_InternetError_UnableToConnect_MoreInformationLink => "More information";
        public static string Cloud_InternetError_UnableToConnect_NoLocalFile => "Unable to connect to the internet, and this company file has no copy on this computer.";
        public static string Cloud_InternetError_UnableToConnect_WithLocalFile => "Unable to connect to the internet. You can open this company file read-only from its copy on this computer.";
        public static string Cloud_UnableToSignOn => "Unable to sign in. Try again later.";
        public static string DeleteCategory_MessageBox_Caption_Error => "Cannot Delete Category";
        public static string DeleteCategory_MessageBox_Caption_Warning => "Delete Category";
        public static string DeleteCategory_MessageBox_MultipleWarningsText_FormatString => "\r\n{0}\r\nDo you want to continue?";
        public static string EmailFail_Caption => "E-mail not sent";
        public static string EmailFail_Message => "The e-mail could not be sent. Check your internet connection and try again.";
        public static string EmailOrSmsFail_Caption => "E-mail or SMS not sent";
        public static string EmailOrSmsFail_Message => "The e-mail or SMS could not be sent. Check your internet connection and try again.";
        public static string Email_DefaultForm_Link_Label => "Learn about choosing a form";
        public static string Email_DefaultForm_NotFound_Body => "The form chosen for sending {0} can no longer be found. Choose another form before sending.";
        public static string Email_DefaultForm_NotFound_Title => "Form not found";
        public static string Enum_ActivityDetail_UnitDescription_Hour => "Hour";
        public static string GetTheLatestVersion_Button_Label => "Get the latest version";
        public static string InvalidLoginMessage => "Your sign-in has expired. Sign in again.";
        public static string ItemRegisterSearchBy_AllItems => "All Items";
        public static string ItemRegisterSearchBy_SingleItem => "Single Item";
        public static string JobDetail_DefaultJobName => "New Job";
        public static string LocationDetail_DefaultLocationName => "New Location";
        public static string MatchBankFeedTransactions_OpenWindowErrror => "Bank feed matches can only be opened in the web browser.";
        public static string MessageBoxAlert_Cancel => "Cancel";
        public static string MessageBoxAlert_Close => "Close";
        public static string MessageBoxAlert_ViewReadOnlyFile => "View read-only file";
        public static string NetworkMode_ConnectionLost => "The connection to the company file was lost.";
        public static string OKButtonText => "OK";
        public static string ProductUpdateUtility_Error_CouldNotStartCheckForUpdates => "Could not start the check for updates.";
        public static string ProfitSplit_EquityAccount_CurrentEarnings => "Profit split current earnings";
        public static string Rate => "&Rate:";
        public static string SpendMoney_AutoStatementText => "Payment";
        public static string Transaction_ReversalMemoText => "Reversal of {0} dated {1}";
        public static string TransferMoney_EmptyMemoText => "Transfer Money";
        public static string UnableToConnect => "Unable to connect";
        public static string UpdateAccountRight_Title => "Update the program";
        public static string UserLogin_CannotOpenCompanyFile_Title => "Cannot open company file";
        public static string UserLogin_CloudCompanyFileNotAvailableToUser => "This online company file is not available to you.";
        public static string UserSwitchDialog_Message => "Another copy of the program is signed in as a different user. Signing in here signs that user out. Continue?";
        public static string UserSwitchDialog_No => "No";
        public static string UserSwitchDialog_Title => "Switch user";
        public static string UserSwitchDialog_Yes => "Yes";
        public static string Welcome_CompanyFile_NotFound => "The company file could not be found.";
        public static string Welcome_LastOpened => "Last opened";
        public static string Welcome_MyComputer => "My computer";
        public static string Welcome_MyLibrary => "My library";
        public static string Welcome_OpenReadOnlyCopy => "Open a read-only copy";
        public static string Welcome_OpenSelectedCompanyFile => "Open the selected company file";
        public static string Welcome_ProductName => "Huxley {0}";
    }
}

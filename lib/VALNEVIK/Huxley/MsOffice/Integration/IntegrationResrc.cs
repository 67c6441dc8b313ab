/*
 * Keeps the fixed texts that SynchroniseCards compares against user settings and writes into
 * contacts; changing one changes what existing settings and contacts match.
 */
namespace VALNEVIK.Huxley.MsOffice.Integration
{
    /// <summary>Texts of the contact synchronisation: setting names, contact field names, and the marks of each kind of card in its contacts.</summary>
    public static class IntegrationResrc
    {
        public static string Outlook_Field_Anniversary => "Anniversary";
        public static string Outlook_Field_Birthday => "Birthday";
        /// <summary>
        /// A custom-field setting holding this value is skipped, since Categories is filled from
        /// tags.
        /// </summary>
        public static string Outlook_Field_Categories => "Categories";
        public static string Outlook_Field_Spouse => "Spouse";
        public static string Outlook_Notes_Field => "Notes:";
        /// <summary>
        /// A user setting must carry one of these names for SynchroniseCards to use it as custom
        /// field 1, 2 or 3.
        /// </summary>
        public static string Outlook_Settings_CustomField1 => "Custom field 1";
        public static string Outlook_Settings_CustomField2 => "Custom field 2";
        public static string Outlook_Settings_CustomField3 => "Custom field 3";
        public static string Outlook_Settings_DefaultFolder => "Use the default contacts folder";
        /// <summary>
        /// The short codes go to the contact's User2 and the _Text labels go to categories; both
        /// map back to a card type.
        /// </summary>
        public static string Outlook_Type_CUSTTYPE => "CUST";
        public static string Outlook_Type_CUSTTYPE_Text => "Customers";
        public static string Outlook_Type_EMPTYPE => "EMP";
        public static string Outlook_Type_EMPTYPE_Text => "Employees";
        public static string Outlook_Type_PERSTYPE => "PERS";
        public static string Outlook_Type_PERSTYPE_Text => "Personal";
        public static string Outlook_Type_VENDTYPE => "VEND";
        public static string Outlook_Type_VENDTYPE_Text => "Suppliers";
    }
}

namespace VALNEVIK.Huxley.UI.Resources
{
    public static class Languages
    {
        public static string CategoryDetail_DefaultName => "New Category";
        public static string DeleteCategory_MessageBox_Caption_Error => "Cannot Delete Category";
        public static string DeleteCategory_MessageBox_Caption_Warning => "Delete Category";
        public static string DeleteCategory_MessageBox_MultipleWarningsText_FormatString => "\r\n{0}\r\nDo you want to continue?";
        public static string JobDetail_DefaultJobName => "New Job";
        public static string LocationDetail_DefaultLocationName => "New Location";
    }
}

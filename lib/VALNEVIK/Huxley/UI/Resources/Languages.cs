namespace VALNEVIK.Huxley.UI.Resources
{
    public static class Languages
    {
        public static string CategoryDetail_DefaultName => "New Category";
        public static string JobDetail_DefaultJobName => "New Job";
        public static string LocationDetail_DefaultLocationName => "New Location";
    }
}

namespace VALNEVIK.Huxley.UI.Resources
{
    public static class Languages
    {
        public static string Welcome_CompanyFile_NotFound => "The company file cannot be found.";
        public static string Welcome_LastOpened => "Last opened";
        public static string Welcome_MyComputer => "My computer";
        public static string Welcome_MyLibrary => "My library";
        public static string Welcome_OpenReadOnlyCopy => "Open a read-only copy";
        public static string Welcome_OpenSelectedCompanyFile => "Open the selected company file";
        public static string Welcome_ProductName => "Huxley {0}";
    }
}

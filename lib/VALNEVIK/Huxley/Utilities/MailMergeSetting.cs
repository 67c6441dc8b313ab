namespace VALNEVIK.Huxley.Utilities
{
    /// <summary>Where the mail merge letter templates are kept.</summary>
    public class MailMergeSetting
    {
        public static MailMergeSetting Default { get; } = new MailMergeSetting();

        /// <summary>The letters folder, under the program's documents folder.</summary>
        public string LettersFolder { get; set; } = "Letters";

        /// <summary>The superannuation choice form template, kept out of the letter templates offered.</summary>
        public string SuperchoiceFormTemplate { get; set; } = "Super Choice Form.dot";
    }
}

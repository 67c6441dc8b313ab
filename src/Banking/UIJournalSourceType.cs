/*
 * Journal source type codes held as string constants, where each constant's value equals its name.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    internal struct UIJournalSourceType
    {
        public const string CR = "CR";
        public const string GJ = "GJ";
        public const string CD = "CD";
        public const string IJ = "IJ";
        public const string PJ = "PJ";
        public const string SJ = "SJ";
    }
}

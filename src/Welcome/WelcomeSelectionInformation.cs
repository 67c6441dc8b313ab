/*
 * Holds what was chosen on the welcome screen: the option, the file's name, display name and
 * optional id, a library item, and the online and library-browser flags. It has no logic of its
 * own.
 */
using System;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Library;

namespace VALNEVIK.Huxley.UI.Controllers.Welcome
{
    public class WelcomeSelectionInformation
    {
        public WelcomeSelection SelectedOption { get; set; }

        public string FileName { get; set; }

        public string FileDisplayName { get; set; }

        public UILibraryItem DefaultLibraryItem { get; set; }

        public Guid? FileId { get; set; }

        public bool IsOnline { get; set; }

        public bool SelectedInLibraryBrowser { get; set; }
    }
}

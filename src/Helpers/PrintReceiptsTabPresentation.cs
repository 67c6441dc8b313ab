/*
 * Turns three tab flags for the print receipts screen into a fixed set of display decisions;
 * Resolve derives them, and only the constructor assigns the privately set properties.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
  public sealed class PrintReceiptsTabPresentation
  {
    public PrintReceiptsTabPresentation(
      bool emailTabVisible,
      bool showTabHeader,
      bool selectPrintedTab,
      bool emailDefaultsAvailable,
      bool okButtonIsSendEmail)
    {
      EmailTabVisible = emailTabVisible;
      ShowTabHeader = showTabHeader;
      SelectPrintedTab = selectPrintedTab;
      EmailDefaultsAvailable = emailDefaultsAvailable;
      OkButtonIsSendEmail = okButtonIsSendEmail;
    }

    public bool EmailTabVisible { get; private set; }

    public bool ShowTabHeader { get; private set; }

    public bool SelectPrintedTab { get; private set; }

    public bool EmailDefaultsAvailable { get; private set; }

    public bool OkButtonIsSendEmail { get; private set; }

    public static PrintReceiptsTabPresentation Resolve(
      bool showToBeEmailedTab,
      bool printedTabSelected,
      bool emailedTabSelected)
    {
      // The header follows emailed-tab visibility. The printed tab is forced selected only when
      // the emailed tab is hidden and printed is unselected. Email defaults and send-email OK need
      // the emailed tab shown and selected, e.g. (true,false,true) gives
      // true,true,false,true,true.
      return new PrintReceiptsTabPresentation(
        showToBeEmailedTab,
        showToBeEmailedTab,
        !showToBeEmailedTab && !printedTabSelected,
        showToBeEmailedTab && emailedTabSelected,
        showToBeEmailedTab && emailedTabSelected
      );
    }
  }
}

/*
 * Shows the message boxes used when a category is deleted. One is an error box built from a
 * validation exception's localised text. The other is a Yes/No prompt that lists warnings and
 * returns whether the user chose to go on.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Category
{
	using System;
	using System.Linq;
	using System.Text;
	using System.Windows.Forms;
	using VALNEVIK.Huxley.API;
	using VALNEVIK.Huxley.UI.API.Base;
	using VALNEVIK.Huxley.UI.Utilities;

	public static class CategoryDeleteMessageHelper
	{
		public static void DisplayValidationExceptionNotification(HuxleyValidationException exception, UIViewType screenInError, IUIProductProfile productProfile)
		{
			// UIViewType.None gives an empty screen name; any other value passes its enum member
			// name to the localiser.
			var screenName = screenInError == UIViewType.None ? string.Empty : Enum.GetName(typeof(UIViewType), screenInError);
			var messageBoxText = exception.GetLocalisedValidationResultText(productProfile, screenName);
			var messageBoxCaption = LocalisationUtils.GetLocalisedText("DeleteCategory_MessageBox_Caption_Error", productProfile);

			MessageBoxAlert.Show(messageBoxText, messageBoxCaption, MessageBoxAlertButtons.OK);
		}

		public static bool DisplayValidationWarningPrompt(IUIWarningConfirmationEventArgs wcea, IUIProductProfile productProfile)
		{
			// The warnings are read into a list once, so the count and index below don't enumerate
			// the source again. With no warnings there is nothing to confirm, so the method
			// returns true and shows no prompt.
			var allWarnings = wcea.Warnings.ToList();

			if (!allWarnings.Any())
			{
				return true;
			}

			string messageBoxText;
			var messageBoxCaption = LocalisationUtils.GetLocalisedText("DeleteCategory_MessageBox_Caption_Warning", productProfile);

			if (allWarnings.Count == 1)
			{
				messageBoxText = "\r\n" + allWarnings[0].GetLocalisedText(productProfile, "Warning");
			}
			else
			{
				var bulletList = new StringBuilder();

				// With several warnings, Distinct drops duplicates, so two equal warnings give one
				// bullet line.
				foreach (var uiValidationResult in allWarnings.Distinct().Select(valResult => valResult.GetLocalisedText(productProfile, "BulletList")))
				{
					bulletList.Append("• ").AppendLine(uiValidationResult);
				}

				messageBoxText = string.Format(LocalisationUtils.GetLocalisedText("DeleteCategory_MessageBox_MultipleWarningsText_FormatString", productProfile), bulletList);
			}

			var dlr = MessageBoxAlert.Show(messageBoxText, messageBoxCaption, MessageBoxAlertButtons.YesNo);

			return dlr == DialogResult.Yes;
		}
	}
}

/*
 * Maps an exception raised during activation to a HuxleyActivationErrorMessageInfo that describes
 * the alert to show: its text, title, buttons, button captions and an optional help target with
 * the action that opens it. Two service error codes get a fixed service message. Other
 * non-activation exceptions get the default activation text followed by their own message.
 * Activation exceptions are switched on their code. Any field a branch leaves unset keeps the
 * empty default from the info class's constructor.
 */
using System;
using System.Windows.Forms;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.ServiceModel;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class ExceptionMessageHelper
    {

        /// <summary>
        /// productCode and version are read only in the VersionMismatch case. productProfile is
        /// read in the region, not-registered and version cases. A null exception fails both type
        /// tests and then throws at exception.Message below.
        /// </summary>
        public static HuxleyActivationErrorMessageInfo GetErrorMessageInfo(Exception exception, ProductCode productCode, IUIProductProfile productProfile, Version version)
        {

            var messageInfo = new HuxleyActivationErrorMessageInfo();

            // This test runs before the activation check. A services exception with any other code
            // falls through to the tests below.
            if (exception is HuxleyMPoweredServicesException mpsException &&

                (mpsException.ExceptionCode == ExceptionCodes.UnalbeToLoadDataFromMpwoeredServices || 
                 mpsException.ExceptionCode == ExceptionCodes.NoResponseFromMpoweredServicesResponse))
            {
                messageInfo.ErrorMessage = Languages.BaseViewContainer_DefaultMPoweredServicesException_Message;
                messageInfo.Title = Languages.BaseViewContainer_DefaultMPoweredServicesException_Title;

                return messageInfo;
            }


            // A non-activation exception gets no title here, so its Title stays empty.
            if (!(exception is HuxleyActivationException hae))
            {
                messageInfo.ErrorMessage = Languages.ActivationWizard_DefaultActivationError + exception.Message;
                return messageInfo;
            }
            
            // Each case sets only the fields it needs on the freshly built info.
            switch (hae.ExceptionCode)
            {
                // Environment.NewLine is passed as a format argument, so the resource text places
                // the line break wherever it uses that placeholder.
                case ExceptionCodes.SerialNumberDoesNotExistInMPS:
                    messageInfo.ErrorMessage = string.Format(Languages.ActivationWizard_UnknownSerialNumber, Environment.NewLine);
                    // The first three cases use the three-button layout with a "tell me more"
                    // centre caption and pair a help file with HelpUtility.LaunchHelp. Only the
                    // expired-account case captions its left button "Close".
                    messageInfo.Buttons = MessageBoxAlertButtons.OKCancelHelp;
                    messageInfo.LeftText = "OK";
                    messageInfo.Title = Languages.ActivationWizard_UnknownSerialNumber_Title;
                    messageInfo.CenterText = Languages.ActivationWizard_Button_TellMeMore;
                    messageInfo.HelpFileName = Constants.HelpFile_ActivationConfirmationFAQ;
                    messageInfo.HelpAction = HelpUtility.LaunchHelp;
                    break;

                case ExceptionCodes.CollaborationAccountExpired:
                    messageInfo.ErrorMessage= Languages.ActivationWizard_NoEntitlementsAvailable;
                    messageInfo.Title = Languages.ActivationWizard_NoEntitlementsAvailable_Title;
                    messageInfo.Buttons = MessageBoxAlertButtons.OKCancelHelp;
                    messageInfo.LeftText = "Close";
                    messageInfo.CenterText = Languages.ActivationWizard_Button_TellMeMore;
                    messageInfo.HelpFileName = Constants.HelpFile_ActivationConfirmationError;
                    messageInfo.HelpAction = HelpUtility.LaunchHelp;                    
                    break;

                case ExceptionCodes.ProductCountryMismatch:
                    messageInfo.ErrorMessage = Languages.ActivationWizard_UnableToActivate;
                    messageInfo.Buttons = MessageBoxAlertButtons.OKCancelHelp;
                    messageInfo.Title = Languages.ActivationWizard_UnableToActivate_Title;
                    messageInfo.LeftText = "OK";
                    messageInfo.CenterText = Languages.ActivationWizard_Button_TellMeMore;
                    messageInfo.HelpFileName = Constants.HelpFile_ActivationConfirmationFAQ;
                    messageInfo.HelpAction = HelpUtility.LaunchHelp;
                    
                    break;
                // This case and those after it set only text and title, leaving Buttons as None.
                case ExceptionCodes.ProductCodeMismatch:
                    messageInfo.ErrorMessage =Languages.ActivationWizard_ProductCodeMismatch;
                    messageInfo.Title = Languages.ActivationWizard_ProductCodeMismatch_Title;
                    break;

                case ExceptionCodes.ProductRegionMismatch:
                    // The region must be the first ExceptionCodeParameters entry. An empty array
                    // or a value of another type throws at the index or the cast. The message then
                    // takes the profile's region name as the first argument and this region's name
                    // as the second.
                    var productRegion = (ComplianceRegion)hae.ExceptionCodeParameters[0];

                    messageInfo.ErrorMessage = string.Format(Languages.ActivationWizard_ProductRegionMismatch, productProfile.ComplianceRegion.GetLocalisedText(productProfile, "FullName"), productRegion.GetLocalisedText(productProfile, "FullName"));
                    messageInfo.Title = string.Format(Languages.ActivationWizard_ProductRegionMismatch_Title, productProfile.ComplianceRegion.GetLocalisedText(productProfile, "FullName"));
                    break;

                case ExceptionCodes.TransportException:
                    messageInfo.ErrorMessage = Languages.ActivationWizard_ActivationConnectionFailed;
                    messageInfo.Title = Languages.ActivationWizard_ActivationConnectionFailed_Title;
                    break;

                case ExceptionCodes.SerialNumberNotRegistered:
                    messageInfo.ErrorMessage =Languages.ActivationWizard_SoftwareNotRegistered;
                    messageInfo.Title =Languages.ActivationWizard_SoftwareNotRegistered_Title;
                    // HelpFileName carries a website here. New Zealand profiles get the NZ
                    // self-service site and every other region gets the AU one. The lambda ignores
                    // its Control argument.
                    messageInfo.HelpFileName = productProfile.ComplianceRegion == ComplianceRegion.NewZealand ? Constants.Services_MyValnevikSelfService_NZ_Website : Constants.Services_MyValnevikSelfService_AU_Website;
                    messageInfo.HelpAction = new Action<string, Control>((fileName, control) => {
                        CollabHelper.LaunchWebsite(fileName);
                    });
                    break;

                case ExceptionCodes.InvalidToken:
                    messageInfo.ErrorMessage = Languages.Activation_Confirmation_Invalid_Loken;
                    messageInfo.Title = Languages.Activation_Confirmation_Invalid_Loken_Title;
                    break;

                case ExceptionCodes.VersionMismatch:
                    messageInfo.ErrorMessage = string.Format(Languages.ActivationWizard_ProductVersionMismatch, productCode.GetLocalisedText(productProfile), version.ToString(2) /*only major and minor*/);
                    messageInfo.Title = string.Format(Languages.ActivationWizard_ProductVersionMismatch_Title, version.ToString(2));
                    break;
                case ExceptionCodes.ChangeSerialNumberSynFile:
                    messageInfo.ErrorMessage = Languages.ChangeSerialNumber_SynFile;
                    messageInfo.Title = Languages.ChangeSerialNumber_SynFile_Title;
                    break;
                case ExceptionCodes.ChangeSerialNumberPaySuper:
                    messageInfo.ErrorMessage = Languages.ChangeSerialNumber_RegisteredForPaySuper;
                    // This case reuses the SynFile title.
                    messageInfo.Title = Languages.ChangeSerialNumber_SynFile_Title;
                    break;
                // Unlisted codes fall back to the default text plus the exception's own message,
                // the same as for non-activation exceptions.
                default:
                    messageInfo.ErrorMessage = Languages.ActivationWizard_DefaultActivationError + hae.Message;
                    break;
            }

            return messageInfo;
        }
    }

    /// <summary>
    /// The constructor sets every string to empty rather than null, Buttons to None and HelpAction
    /// to null, so fields that no branch sets can still be read safely.
    /// </summary>
    public class HuxleyActivationErrorMessageInfo
    {
        public HuxleyActivationErrorMessageInfo()
        {
            Title = ErrorMessage = string.Empty;
            Buttons = MessageBoxAlertButtons.None;
            LeftText = RightText = CenterText = HelpFileName = string.Empty;
            HelpAction = null;
        }

        public string ErrorMessage { get; set; }
        public string Title { get; set; }
        public string LeftText { get; set; }
        public string RightText { get; set; }
        public string CenterText { get; set; }
        public string HelpFileName { get; set; }
        public MessageBoxAlertButtons Buttons { get; set; }
        /// <summary>
        /// Its string argument matches the value that the branches store in HelpFileName.
        /// </summary>
        public Action<string, Control> HelpAction { get; set; }
    }
}

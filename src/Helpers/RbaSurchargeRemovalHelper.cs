using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
	/// <summary>
	/// Provides helper methods for managing RBA surcharge removal feature visibility and behavior.
	/// </summary>
	public class RbaSurchargeRemovalHelper : IRbaSurchargeRemovalHelper
	{
		#region Instance Variables

		private readonly IUIContext _context;

		#endregion

		#region Instance Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="RbaSurchargeRemovalHelper"/> class.
		/// </summary>
		/// <param name="context">The UI context.</param>
		public RbaSurchargeRemovalHelper(IUIContext context)
		{
			_context = context;
		}
		#endregion
		#region Implementation of IRbaSurchargeRemovalHelper
		/// <summary>
		/// Determines whether the RBA awareness message should be shown.
		/// </summary>
		/// <returns><c>true</c> if the awareness message should be shown; otherwise, <c>false</c>.</returns>
		public bool ShouldShowRbaAwarenessMessage()
		{
			// Requires all three conditions; OnlinePaymentsRegistrationStatus is only read when
			// the first two pass.
			return _context.ComplianceRegion == ComplianceRegion.Australia &&
			       _context.FeatureIsEnabledForCompany(Features.OnlinePayments) &&
			       _context.OnlineRegistration.OnlinePaymentsRegistrationStatus ==
			       VALNEVIK.Huxley.API.Enums.OnlinePayments.OnlinePaymentsRegistrationStatus.Enabled;
		}

		/// <summary>
		/// Determines whether surcharge removal is enabled for the company.
		/// </summary>
		/// <returns><c>true</c> if RBA surcharge removal is enabled; otherwise, <c>false</c>.</returns>
		/// <remarks>
		/// This method checks both the compliance region (Australia) and the feature flag.
		/// This encapsulates the region check so callers don't need to check it separately.
		/// </remarks>
		public bool IsSurchargeRemovalEnabled()
		{
			// The region check comes first, so the feature flag only matters for Australian files.
			return _context.ComplianceRegion == ComplianceRegion.Australia &&
			       _context.FeatureIsEnabledForCompany(Features.RbaSurchargeRemoval);
		}

		/// <summary>
		/// Applies surcharge removal to the given sale event if the feature is enabled.
		/// </summary>
		/// <param name="saleEvent">The sale event to apply surcharge removal to. Can be null.</param>
		/// <remarks>
		/// This method checks if surcharge removal feature is enabled, and if so, sets
		/// <see cref="ISaleEvent.CanApplySurcharge"/> to <c>false</c> to ensure the surcharge
		/// is not applied on the backend.
		/// </remarks>
		public void ApplySurchargeRemovalIfRequired(ISaleEvent saleEvent)
		{
			// A null sale event is ignored. The flag is only ever cleared here, never set back to
			// true.
			if (saleEvent != null && IsSurchargeRemovalEnabled())
			{
				saleEvent.CanApplySurcharge = false;
			}
		}

		/// <summary>
		/// Gets the awareness message content with a link to the help page.
		/// </summary>
		public string AwarenessMessageContent
		{
			get
			{
				// Each text property re-checks the feature state on every read, so the text
				// follows flag changes.
				return IsSurchargeRemovalEnabled()
					? Languages.RbaSurchargeAwareness_MessageContent
					: Languages.RbaSurchargeAwareness_MessageContent_Legacy;
			}
		}

		/// <summary>
		/// Gets the payment options section message content with surcharge removal information.
		/// </summary>
		public string PaymentOptionsMessageContent
		{
			get
			{
				return IsSurchargeRemovalEnabled()
					? Languages.RbaSurchargeAwareness_PaymentOptionsMessageContent
					: Languages.RbaSurchargeAwareness_PaymentOptionsMessageContent_Legacy;
			}
		}

		/// <summary>
		/// Gets the inline link text for the awareness message.
		/// </summary>
		public string AwarenessLinkText
		{
			get
			{
				return IsSurchargeRemovalEnabled()
					? Languages.RbaSurchargeAwareness_InlineLinkText
					: Languages.RbaSurchargeAwareness_InlineLinkText_Legacy;
			}
		}

		/// <summary>
		/// Gets the help link URL for RBA surcharge information.
		/// </summary>
		/// <returns>The URL to the help page for surcharge information.</returns>
		public string GetRbaSurchargeHelpLink()
		{
			return "https://help.vendor.example/ar2026/online-payment-surcharge-changes";
		}

		/// <summary>
		/// Applies the awareness link to a LinkLabel control.
		/// </summary>
		/// <param name="linkLabel">The LinkLabel control to apply the link to.</param>
		/// <param name="messageContent">Optional custom message content. If null, uses default.</param>
		public void ApplyAwarenessLink(LinkLabel linkLabel, string messageContent = null)
		{
			// Throws for a null LinkLabel; the message content may be null.
			if (linkLabel == null)
				throw new ArgumentNullException("linkLabel");

			// Precedence is the explicit content, then the default message, then an empty string.
			string content = messageContent ?? AwarenessMessageContent ?? string.Empty;
			string linkText = AwarenessLinkText;

			linkLabel.Text = content;
			// Unsubscribing first keeps repeated calls from adding duplicate click handlers.
			linkLabel.LinkClicked -= OnAwarenessLinkClicked; // Remove any existing handlers

			// If content or link text is empty, make entire text non-clickable
			if (string.IsNullOrEmpty(content) || string.IsNullOrEmpty(linkText))
			{
				// An empty LinkArea keeps any leftover link span from staying clickable.
				linkLabel.LinkArea = new LinkArea(0, 0);
				return;
			}

			// Find the link text position
			int linkIndex = content.LastIndexOf(linkText, StringComparison.Ordinal);
			if (linkIndex < 0)
			{
				// Link text not found, make entire text non-clickable
				linkLabel.LinkArea = new LinkArea(0, 0);
				return;
			}

			// Set up the LinkArea to make only the specified text clickable
			linkLabel.LinkArea = new LinkArea(linkIndex, linkText.Length);

			// Subscribe to link clicked event
			linkLabel.LinkClicked += OnAwarenessLinkClicked;
		}

		/// <summary>
		/// Handles link clicked events for awareness message links.
		/// </summary>
		private void OnAwarenessLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// Opens the URL with the shell's default handler, which normally means the default
				// browser.
				Process.Start(GetRbaSurchargeHelpLink());
			}
			catch (Win32Exception)
			{
				// This exception usually means no handler is registered for the URL; the user gets
				// a short hint instead.
				MessageBox.Show("Unable to open the link. Please check your default browser settings.",
					"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (Exception ex)
			{
				MessageBox.Show($"An unexpected error occurred while trying to open the link:\n{ex.Message}",
					"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		#endregion
	}
}

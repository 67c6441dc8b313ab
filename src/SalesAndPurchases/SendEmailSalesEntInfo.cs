/*
 * Extends the form-email data with sales-specific values: custom email content and the last sales
 * record saved. An instance can be passed wherever a SendEmailEntInfo is expected, and the added
 * fields are public, unchecked and null until assigned.
 */
namespace VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases
{
	using System.Net.Mail;
	using VALNEVIK.Huxley.API.ApplicationServices.CustomEmailContent;
	using VALNEVIK.Huxley.API.ApplicationServices.Email;
	using VALNEVIK.Huxley.API.ApplicationServices.Email.EmailChecker;
	using VALNEVIK.Huxley.API.Core;
	using VALNEVIK.Huxley.API.DataModel.CompanyFile.Party.Customer.Sales.Sales;
	using VALNEVIK.Huxley.API.DataModel.Email;
	using VALNEVIK.Huxley.API.DataModel.Framework;
	using VALNEVIK.Huxley.API.Entities.CompanyFile.Party.Customer.Sales;
	using VALNEVIK.Huxley.API.Entities.CompanyFile.Party.Customer.Sales.Sales;
	using VALNEVIK.Huxley.API.Entities.CompanyFile.Purchases;
	using VALNEVIK.Huxley.API.Entities.Email;
	using VALNEVIK.Huxley.API.Security;
	using VALNEVIK.Huxley.ApplicationServices.CustomEmailContent;
	using VALNEVIK.Huxley.ApplicationServices.Email;
	using VALNEVIK.Huxley.ApplicationServices.Email.EmailAttachmentBuilder;
	using VALNEVIK.Huxley.ApplicationServices.Email.EmailChecker;
	using VALNEVIK.Huxley.BusinessLayer;
	using VALNEVIK.Huxley.Common.CommonServices.CtrlOptionKeyListener;
	using VALNEVIK.Huxley.Common.Utility.Diagnostics;
	using VALNEVIK.Huxley.Framework;
	using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
	using VALNEVIK.Huxley.RF.API.Core.ConcreteFactories;
	using VALNEVIK.Huxley.RF.API.Core.ViewModels;
	using VALNEVIK.Huxley.RF.API.FormTemplates;
	using VALNEVIK.Huxley.RF.API.FormTemplates.Elements;
	using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
	using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Quotes;
	using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Reminders;
	using VALNEVIK.Huxley.RF.Framework;
	using VALNEVIK.Huxley.RF.Framework.Resources;
	using VALNEVIK.Huxley.UI.API.Base;
	using VALNEVIK.Huxley.UI.Controllers;
	using VALNEVIK.Huxley.UI.Controllers.Base;
	using VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases.ExportHelpers;
	using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
	using VALNEVIK.Huxley.UI.Model.Context;
	using VALNEVIK.Huxley.UI.Model.Facades.Email;
	using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
	using VALNEVIK.Huxley.UI.Model.Factories;
	using VALNEVIK.Huxley.UI.Resources.Sales;
	using VALNEVIK.Huxley.VersionIndependent.Utilities;

	/// <summary>
	/// Inherits the category, parameters, card id, form name and event id fields and adds two more.
	/// </summary>
	public class SendEmailSalesEntInfo : SendEmailEntInfo
	{
		/// <summary>
		/// Null until assigned, so readers need to handle the case where it has not been set.
		/// </summary>
		public ICustomEmailContent CustomEmailContent;
		/// <summary>
		/// Typed as object, so any value can be stored here and readers must cast it to the type
		/// they expect.
		/// </summary>
		public object LastSalesSaved;
	}
}

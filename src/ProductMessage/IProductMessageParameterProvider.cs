/*
 * Declares read-only access to the installation and user details used for product message
 * requests. The product version, the file version and all installed versions are separate members.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Configuration;

namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
	public interface IProductMessageParameterProvider
	{
		ComplianceRegion Region { get; }
		ProductCode ProductCode { get; }
		Version ProductVersion { get; }
		/// <summary>
		/// Can hold several versions, whereas ProductVersion and FileVersion hold one each.
		/// </summary>
		IEnumerable<Version> InstalledVersions { get; }
		Version FileVersion { get; }
		string SerialNumber { get; }
		bool IsClientInstaller { get; }
		string CompanyFileId { get; }
		string Username { get; }
	}
}

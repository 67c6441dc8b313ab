/*
 * Carries one online company file's details. LastAccessed, RegionCode and DataFileGuid are
 * nullable and may come back unset, while every other property always holds a value.
 */
using System;

namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>An online company file as the online service lists it.</summary>
    public class CloudFileDisplayInfo
    {
        public Guid Id { get; set; }

        public bool IsReadOnly { get; set; }

        public string CompanyName { get; set; }

        public string DisplayName { get; set; }

        public string Version { get; set; }

        public DateTime? LastAccessed { get; set; }

        public int ProductLevel { get; set; }

        public int? RegionCode { get; set; }

        public string SerialNumber { get; set; }

        public int SchemaVersionMajor { get; set; }

        public bool HasAdminRights { get; set; }

        public VALNEVIK.Huxley.UI.Model.Facades.Library.CompanyFileStatus Status { get; set; }

        public Guid? DataFileGuid { get; set; }
    }
}

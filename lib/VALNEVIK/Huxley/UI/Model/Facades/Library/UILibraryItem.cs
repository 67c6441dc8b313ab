/*
 * Describes one entry of the library browser as plain settable properties, so callers can fill it
 * by hand or from a LibraryItem. Only the list constructor sets anything itself, copying the name
 * and paths. All company and cloud details stay at their defaults until something sets them.
 */
using System;
using VALNEVIK.Huxley.Library.API;

namespace VALNEVIK.Huxley.UI.Model.Facades.Library
{
    /// <summary>A folder or company file shown in the library browser.</summary>
    public class UILibraryItem : IUILibraryItem
    {
        public UILibraryItem()
        {
        }

        /// <summary>An item of a library server's list.</summary>
        public UILibraryItem(LibraryItem item)
        {
            Name = item.Name;
            Path = item.Path;
            ParentPath = item.ParentPath;
            // A LibraryItem supplies only a folder flag, so items built here are always Folder or
            // File. Any other kind, CompanyFile included, comes only from setting Type afterwards.
            Type = item.IsFolder ? LibraryItemType.Folder : LibraryItemType.File;
        }

        public string Name { get; set; }

        public string Path { get; set; }

        public string ParentPath { get; set; }

        public bool IsOnlineFile { get; set; }

        public LibraryItemType Type { get; set; }

        public bool HasUnloadedChildren { get; set; }

        public bool IsReadonlyFile { get; set; }

        public string CompanyName { get; set; }

        public int ProductCode { get; set; }

        public string ProductVersion { get; set; }

        public DateTime? LastAccessed { get; set; }

        public string CloudPath { get; set; }

        public int CloudSchemaVersionMajor { get; set; }

        public bool AutoSync { get; set; }

        public int Interval { get; set; }

        public bool HasCloudAdminRights { get; set; }

        public CompanyFileStatus CompanyFileStatus { get; set; }

        public Guid? DataFileGuid { get; set; }
    }
}

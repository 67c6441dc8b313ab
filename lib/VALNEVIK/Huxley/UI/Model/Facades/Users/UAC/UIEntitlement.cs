/*
 * Keeps a role's entitlement as editable Checked and IsReadOnly flags, seeded from the business
 * Entitlement: a non-null entitlement means the role holds it. IsDirty compares the edited flags
 * against that starting point. ResetToBusinessObjectValues discards edits by reseeding the flags.
 */
using System;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Core.Security;

namespace VALNEVIK.Huxley.UI.Model.Facades.Users.UAC
{
    /// <summary>One entitlement of a role: ticked when the role holds it.</summary>
    public class UIEntitlement
    {
        private readonly Entitlement _entitlement;
        private readonly EntitlementMetadata _metadata;

        public UIEntitlement(SystemEntitlementId systemEntitlement, Entitlement entitlement, EntitlementMetadata metadata, string name, string hoverHelp)
        {
            SystemEntitlement = systemEntitlement;
            _entitlement = entitlement;
            _metadata = metadata;
            Name = name;
            HoverHelp = hoverHelp;
            ResetToBusinessObjectValues();
        }

        public SystemEntitlementId SystemEntitlement { get; }
        public string Name { get; }
        public string HoverHelp { get; }
        public bool Checked { get; set; }
        public bool IsReadOnly { get; set; }

        /// <summary>The tick can't be changed on the screen.</summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// With no entitlement, ticking Checked makes the row dirty. With an entitlement whose
        /// IsReadOnly is false, ticking IsReadOnly makes it dirty too. Undoing either makes it
        /// clean again.
        /// </summary>
        public bool IsDirty => Checked != (_entitlement != null) || IsReadOnly != (_entitlement?.IsReadOnly ?? false);

        public void ResetToBusinessObjectValues()
        {
            Checked = _entitlement != null;
            IsReadOnly = _entitlement?.IsReadOnly ?? false;
        }

        /// <summary>Shown under its own group, for every product and region.</summary>
        public bool CanDisplay(EntitlementGroup group, Tuple<ProductCode, ComplianceRegion> product)
        {
            // Reads the metadata without a null check, so an entitlement built with null metadata
            // throws here.
            return _metadata.Group == group;
        }
    }
}

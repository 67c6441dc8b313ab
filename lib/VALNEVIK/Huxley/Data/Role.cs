/*
 * A role with a name, a SystemRoleId and a list of entitlements that starts empty rather than
 * null; IsNew holds only while Id is 0.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Core.Security;

namespace VALNEVIK.Huxley.Data
{
    public class Role : IRole
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string Name { get; set; }
        public SystemRoleId SystemRoleId { get; set; }
        public List<Entitlement> Entitlements { get; set; } = new List<Entitlement>();
    }
}

using System;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;

namespace Intel.Ixterix.ServicePlugins.ProtectedStorage
{
    /// <summary>
    /// Demands that the calling principal is in the built-in Administrators group. The group is
    /// named through its well-known SID, so the demand holds whatever language Windows names it in.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class WellKnownPrincipalPermissionAttribute : CodeAccessSecurityAttribute
    {
        public WellKnownPrincipalPermissionAttribute(SecurityAction action)
            : base(action)
        {
        }

        public override IPermission CreatePermission()
        {
            string role = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null).Translate(typeof(NTAccount)).Value;
            return new PrincipalPermission(null, role);
        }
    }
}

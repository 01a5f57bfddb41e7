#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using Intel.Ixterix.Logging;

namespace Intel.Ixterix.Common.Privileges
{
    /// <summary>
    /// An object representing a single privilege.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Dispose is not implemented right in this class")]
    public class Privilege : IDisposable
    {
        /// <summary>
        /// One lock shared by every instance, so ElevatePrivileges calls on different threads run
        /// one at a time.
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// Process doesn't have an access token (e.g. not interactive session)
        /// </summary>
        private const int ErrorNoToken = 1008;

        /// <summary>
        /// Left null by the parameterless constructor, so an instance built that way must not be
        /// elevated or disposed.
        /// </summary>
        private IEnumerable<string> privileges;
        /// <summary>
        /// Holds only the privileges this instance turned on itself, so Dispose turns off only
        /// those and leaves others as they were.
        /// </summary>
        private IList<LUID_AND_ATTRIBUTES> elevatedPrivileges;

        /// <summary>
        /// Initializes a new instance of the Privilege class for a manager.
        /// </summary>
        public Privilege()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Privilege class with the specified privilege.
        /// </summary>
        /// <param name="privileges">Privilege names.</param> 
        /// <exception cref="ArgumentException">if privilege is not a valid privilege.</exception>
        public Privilege(IEnumerable<string> privileges)
        {
            this.privileges = privileges;
            this.elevatedPrivileges = new List<LUID_AND_ATTRIBUTES>();
        }

        /// <summary>
        /// Gets a value indicating whether the current user is an administrator.
        /// </summary>
        public static bool IsAdmin
        {
            get
            {
                bool admin = false;
                IntPtr tokenGroups = IntPtr.Zero;

                // open calling thread access token
                IntPtr tokenHandle;
                // The last argument opens the token with the process's own identity, so the check
                // does not depend on whom the thread is impersonating.
                bool success = PrivilegeMethods.OpenThreadToken(PrivilegeMethods.GetCurrentThread(), PrivilegeConstants.TokenQuery, true, out tokenHandle);

                // impersonate thread if it doesn't have a token
                if (!success && Marshal.GetLastWin32Error() == Privilege.ErrorNoToken)
                {
                    bool bImpersonate = PrivilegeMethods.ImpersonateSelf(SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation);

                    if (bImpersonate)
                    {
                        LoggingManager.Logger.LogInformation("Couldn't find access token for thread. Impersonating thread to acquire token.");
                        success = PrivilegeMethods.OpenThreadToken(PrivilegeMethods.GetCurrentThread(), PrivilegeConstants.TokenQuery, true, out tokenHandle);
                    }
                }

                if (!success)
                {
                    LoggingManager.Logger.LogError("Unable to open thread access token");
                    // This getter throws when no token can be opened, while HasPrivilege and
                    // SetPrivilege return false in the same case.
                    Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                }

                try
                {
                    // get KernelToken information class
                    uint tknInfo = Convert.ToUInt32(TOKEN_INFORMATION_CLASS.TokenGroups, CultureInfo.InvariantCulture);

                    // specify size of tokenInformation buffer as zero so Windows returns needed buffer size
                    int length;
                    // The first call is made with a zero size only to learn the length; it fails
                    // on purpose, so its result is not checked.
                    PrivilegeMethods.GetTokenInformation(tokenHandle, tknInfo, IntPtr.Zero, 0, out length);

                    // allocate buffer
                    tokenGroups = Marshal.AllocHGlobal(length);

                    // ask Win32 to populate buffer
                    if (PrivilegeMethods.GetTokenInformation(tokenHandle, tknInfo, tokenGroups, length, out length))
                    {
                        //first convert token information class into a TOKEN_GROUPS struct
                        int groupCount = Marshal.ReadInt32(tokenGroups);

                        // The group array follows TOKEN_GROUPS.GroupCount, aligned to a pointer
                        ulong groupAddress = (ulong)tokenGroups + (ulong)IntPtr.Size;

                        // Value of WinBuiltinAdministratorsSid in the WELL_KNOWN_SID_TYPE
                        // enumeration.
                        const int WinBuiltinAdministratorsSid = 26;

                        // SE_GROUP_ENABLED: a deny-only group, as in a filtered token, lacks it.
                        const uint SeGroupEnabled = 0x00000004;

                        for (int i = 0; i < groupCount; i++)
                        {
                            SID_AND_ATTRIBUTES sidAndAttributes =
                                (SID_AND_ATTRIBUTES)Marshal.PtrToStructure((IntPtr)groupAddress, typeof(SID_AND_ATTRIBUTES));

                            // The group counts only when it is in the token and enabled.
                            if (PrivilegeMethods.IsWellKnownSid(sidAndAttributes.Sid, WinBuiltinAdministratorsSid)
                                && (sidAndAttributes.Attributes & SeGroupEnabled) != 0)
                            {
                                admin = true;
                                break;
                            }

                            // Each step moves by the marshalled size of one entry. For example,
                            // with 16 byte entries the third entry starts at base + 8 + 32.
                            groupAddress += (ulong)Marshal.SizeOf(typeof(SID_AND_ATTRIBUTES));
                        }
                    }
                }
                finally
                {
                    if (IntPtr.Zero != tokenGroups)
                    {
                        Marshal.FreeHGlobal(tokenGroups);
                    }

                    // The token handle is closed even when reading the groups fails. A failed
                    // close is only logged.
                    int result = PrivilegeMethods.CloseHandle(tokenHandle);

                    if (result == 0)
                    {
                        LoggingManager.Logger.LogError("Close handle failed for Priveleges");
                    }
                }

                return admin;
            }
        }

        /// <summary>
        /// Gets a value indicating whether privileges have been elevated.
        /// </summary>
        /// <returns>True if privilege is elevated, else false.</returns>
        public bool IsElevated { get; private set; }

        /// <summary>
        /// Elevate the process privileges to modify the permission object.
        /// </summary>
        /// <param name="privileges">Privilege names.</param>
        /// <returns>Instance of Privilege.</returns>
        /// <exception cref="PrivilegeElevationException">If the privilege cannot be elevated.</exception>
        public static Privilege ElevatePrivileges(IEnumerable<string> privileges)
        {
            return Privilege.ElevatePrivileges(privileges, PrivilegeConstants.SEPrivilegeEnabled);
        }

        /// <summary>
        /// Elevate the process privileges to modify the permission object.
        /// </summary>
        /// <param name="privileges">Privilege names.</param>
        /// <param name="attributes">Attributes to the privileges passed.</param>
        /// <returns>Instance of Privilege.</returns>
        /// <exception cref="PrivilegeElevationException">If the privilege cannot be elevated.</exception>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object is returned")]
        public static Privilege ElevatePrivileges(IEnumerable<string> privileges, uint attributes)
        {
            // Locks on the shared lock object, so two threads cannot change the same thread token
            // at the same time through this path.
            lock (Privilege.lockObj)
            {
                Privilege privilege = new Privilege(privileges);

                privilege.Elevate(attributes);

                if (!privilege.IsElevated)
                {
                    // On failure, any privileges that were turned on are turned off again before
                    // throwing.
                    privilege.Dispose();
                    throw new PrivilegeElevationException();
                }

                return privilege;
            }
        }

        /// <summary>
        /// Elevate the process privileges to modify the permission object.
        /// </summary>
        /// <param name="privileges">Privilege names.</param> 
        /// <param name="privilege">The instance of Privilege class.</param>
        /// <returns>True if successful, false otherwise.</returns> 
        public static bool TryElevatePrivileges(IEnumerable<string> privileges, out Privilege privilege)
        {
            return Privilege.TryElevatePrivileges(privileges, PrivilegeConstants.SEPrivilegeEnabled, out privilege);
        }

        /// <summary>
        /// Elevate the process privileges to modify the permission object.
        /// </summary>
        /// <param name="privileges">Privilege names.</param> 
        /// <param name="attributes">Attribute to apply to each privilege.</param> 
        /// <param name="privilege">The instance of Privilege class.</param>
        /// <returns>True if successful, false otherwise.</returns> 
        public static bool TryElevatePrivileges(IEnumerable<string> privileges, uint attributes, out Privilege privilege)
        {
            // The instance is handed back even on failure, so the caller must dispose it to undo
            // any partial change.
            privilege = new Privilege(privileges);

            try
            {
                privilege.Elevate(attributes);
                return privilege.IsElevated;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Restore the original process privileges.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "Dispose is implemented oddly here")]
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Not re-calling dispose")]
        public void Dispose()
        {
            try
            {
                // Only the privileges recorded in elevatedPrivileges are turned off, and errors
                // are ignored so Dispose never throws.
                this.DisablePrivilege(this.elevatedPrivileges);
            }
            catch
            {
                //ignore exception on dispose
            }
        }


        private static bool HasPrivilege(string privName)
        {
            IntPtr tokenHandle;

            // Only TokenQuery is needed, because PrivilegeCheck reads the token without changing
            // it.
            bool bRes = PrivilegeMethods.OpenThreadToken(PrivilegeMethods.GetCurrentThread(), PrivilegeConstants.TokenQuery, true, out tokenHandle);

            // impersonate thread if it doesn't have a token
            if (!bRes && Marshal.GetLastWin32Error() == Privilege.ErrorNoToken)
            {
                bool bImpersonate = PrivilegeMethods.ImpersonateSelf(SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation);

                if (bImpersonate)
                {
                    LoggingManager.Logger.LogInformation("Couldn't find access token for thread. Impersonating thread to acquire token.");
                    bRes = PrivilegeMethods.OpenThreadToken(PrivilegeMethods.GetCurrentThread(), PrivilegeConstants.TokenQuery, true, out tokenHandle);
                }
            }

            if (!bRes)
            {
                LoggingManager.Logger.LogError("Unable to open thread access token");
                return false;
            }

            try
            {
                // try lookup privilege
                Luid luidPriv;
                bRes = PrivilegeMethods.LookupPrivilegeValue(null, privName, out luidPriv);

                if (!bRes)
                {
                    LoggingManager.Logger.LogError("Unable to look up privilege value for current process {0}", privName);
                    return false; // fail
                }

                // setup privilege set
                PRIVILEGE_SET psNeeded = new PRIVILEGE_SET();

                psNeeded.PrivilegeCount = 1;
                psNeeded.Control = PrivilegeConstants.PrivilegeSetNecessary;
                psNeeded.Privileges = new LUID_AND_ATTRIBUTES[1];
                // Attributes 0 with PrivilegeSetNecessary asks whether this one privilege is
                // currently enabled, not just present.
                psNeeded.Privileges[0] = new LUID_AND_ATTRIBUTES { Luid = luidPriv, Attributes = 0 };

                // check for access
                bool bResult;
                bRes = PrivilegeMethods.PrivilegeCheck(tokenHandle, ref psNeeded, out bResult);

                if (!bRes)
                {
                    LoggingManager.Logger.LogError("Privilege check failed for token handle");  
                }

                // A failed check counts as not enabled, so the caller will try to enable it.
                return bRes ? bResult : false;
            }
            finally
            {
                int iRes = PrivilegeMethods.CloseHandle(tokenHandle);

                if (iRes == 0)
                {
                    LoggingManager.Logger.LogError("Close handle failed for Privileges");
                }
            }
        }

        /// <summary>
        /// Elevate or restore the privileges.
        /// </summary>
        /// <param name="privilegeList">The privilege list with attributes.</param>
        /// <param name="disableAllPrivileges">True to disable every privilege of the token, false to apply the list.</param>
        /// <returns>True if successful, false otherwise.</returns> 
        private static bool SetPrivilege(IList<LUID_AND_ATTRIBUTES> privilegeList, bool disableAllPrivileges)
        {
            bool result = false;
            IntPtr hToken;

            // TokenAdjustPrivileges is needed by AdjustTokenPrivileges. TokenQuery is requested
            // along with it.
            result = PrivilegeMethods.OpenThreadToken(PrivilegeMethods.GetCurrentThread(), PrivilegeConstants.TokenQuery | PrivilegeConstants.TokenAdjustPrivileges, true, out hToken);

            // impersonate thread if it doesn't have a token
            if (!result && Marshal.GetLastWin32Error() == Privilege.ErrorNoToken)
            {
                bool bImpersonate = PrivilegeMethods.ImpersonateSelf(SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation);

                if (bImpersonate)
                {
                    LoggingManager.Logger.LogInformation("Couldn't find access token for thread. Impersonating thread to acquire token.");
                    result = PrivilegeMethods.OpenThreadToken(PrivilegeMethods.GetCurrentThread(), PrivilegeConstants.TokenQuery | PrivilegeConstants.TokenAdjustPrivileges, true, out hToken);
                }
            }

            if (!result)
            {
                LoggingManager.Logger.LogError("Unable to open thread access token");
                return false;
            }

            try
            {
                TOKEN_PRIVILEGES tokenPrivileges = new TOKEN_PRIVILEGES();
                tokenPrivileges.PrivilegeCount = System.Convert.ToUInt32(privilegeList.Count);
                tokenPrivileges.Privileges = privilegeList.ToArray();

                // The second argument is DisableAllPrivileges. When true, every privilege in the
                // token is turned off and the list passed in is ignored.
                result = PrivilegeMethods.AdjustTokenPrivileges(hToken, disableAllPrivileges, ref tokenPrivileges, Marshal.SizeOf(tokenPrivileges), IntPtr.Zero, IntPtr.Zero);

                // AdjustTokenPrivileges can return success while setting last error to
                // ERROR_NOT_ALL_ASSIGNED, so last error must be checked as well.
                if (!result || Marshal.GetLastWin32Error() != 0)
                {
                    return false;
                }

                return true;
            }
            finally
            {
                int iRes = PrivilegeMethods.CloseHandle(hToken);

                if (iRes == 0)
                {
                    LoggingManager.Logger.LogError("Close handle failed for Privileges");
                }
            }  
        }

        /// <summary>
        /// Elevate the privileges.
        /// </summary> 
        [SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly", MessageId = "LookupPrivilegeValue", Justification = "LookupPrivilegeValue is a native method call and the exception returned reflects that.")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification="Exception is an inner exception")]
        private void Elevate(uint attributes)
        {
            lock (this)
            {
                // Reset first, so a failed call never leaves an earlier true value in place.
                this.IsElevated = false;

                try
                {
                    foreach (string privilegeName in this.privileges)
                    {
                        Luid luid;
                        bool success = PrivilegeMethods.LookupPrivilegeValue(null, privilegeName, out luid);
                        // Read at once, before any other call can overwrite the Win32 last error.
                        int lastError = Marshal.GetLastWin32Error();
                        if (success)
                        {
                            // A privilege that is already enabled is not recorded, so Dispose will
                            // not turn off something that was on before.
                            if (!Privilege.HasPrivilege(privilegeName))
                            {
                                this.elevatedPrivileges.Add(new LUID_AND_ATTRIBUTES { Luid = luid, Attributes = attributes });
                            }
                        }
                        else
                        {
                            Exception inner = new Exception(string.Format(CultureInfo.InvariantCulture, "LookupPrivilegeValue failed with return code {0:X}h", lastError));
                            // An unknown privilege name ends the loop. The catch below then undoes
                            // whatever was recorded.
                            throw new InvalidPrivilegeException(privilegeName, inner);
                        }
                    }

                    bool enabled = this.EnablePrivilege(this.elevatedPrivileges);

                    // we only check the first privilege as Windows doesn't return the last one it enabled
                    // https://msdn.microsoft.com/en-us/library/windows/desktop/aa375202(v=vs.85).aspx so 
                    // checking the first privilege should be better than checking the last privilege passed in 
                    // which is the most common use case (passing in a single privilege)
                    if (enabled && HasPrivilege(this.privileges.First()))
                    {
                        this.IsElevated = true;
                    }
                }
                catch (Exception ex)
                {
                    LoggingManager.Logger.LogError(ex, "Failure during privilege elevation.");

                    // Undoes only the recorded privileges, so a partial elevation is not left
                    // active.
                    this.DisablePrivilege(this.elevatedPrivileges);
                    this.IsElevated = false;
                }
            }
        }

        /// <summary>
        /// Elevates the specified privileges to enabled states.
        /// </summary>
        private bool EnablePrivilege(IList<LUID_AND_ATTRIBUTES> privilegesList)
        {
            // Checks the field rather than the parameter. The two are the same list at every call
            // site.
            if (this.elevatedPrivileges.Count > 0)
            {
                // The false passed here means "do not disable all", so the listed privileges are
                // applied with their attributes.
                return Privilege.SetPrivilege(privilegesList, false);
            }

            return true;
        }

        /// <summary>
        /// Disables the specified privileges to disabled states.
        /// </summary>
        private bool DisablePrivilege(IList<LUID_AND_ATTRIBUTES> privilegesList)
        {
            lock (this)
            {
                if (this.elevatedPrivileges.Count > 0)
                {
                    // Only the listed privileges are turned off: each is passed with attributes 0
                    // (disabled), and DisableAllPrivileges stays false.
                    return Privilege.SetPrivilege(privilegesList.Select(p => new LUID_AND_ATTRIBUTES { Luid = p.Luid, Attributes = 0 }).ToList(), false);
                }

                return true;
            }
        }
    }
}

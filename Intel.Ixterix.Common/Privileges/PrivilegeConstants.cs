namespace Intel.Ixterix.Common.Privileges
{
    /// <summary>
    /// Class to hold privilege constants
    /// </summary>
    public static class PrivilegeConstants
    {
        /// <summary>
        /// Necessary privilege for the privilege set.
        /// </summary>
        public const int PrivilegeSetNecessary = 1;

        /// <summary>
        /// Opens file with no intermediate buffering or caching; 
        /// direct access to file storage device is enabled.
        /// </summary>
        public const uint FileNoBuffering = 0x20000000;

        /// <summary>
        /// Gets whether an error has occurred because of an insufficient buffer.
        /// </summary>
        /// <value>
        /// The error insufficient buffer.
        /// </value>
        public const uint ErrorInsufficientBuffer = 0x7A;

        /// <summary>
        /// Gets the file attribute normal.
        /// </summary>
        /// <value>The file attribute normal.</value>
        public const uint FileAttributeNormal = 0x00000080;

        /// <summary>
        /// The file_ read_ EA
        /// </summary>
        public const int FileReadEA = 0x0008;  // file & pipe extended attributes

        /// <summary>
        /// Gets the standard rights required.
        /// </summary>
        /// <value>
        /// The standard rights required.
        /// </value>
        public static uint StandardRightsRequired
        {
            // This is STANDARD_RIGHTS_REQUIRED: DELETE, READ_CONTROL, WRITE_DAC and WRITE_OWNER
            // together.
            get { return 0x000F0000; }
        }

        /// <summary>
        /// Gets the standard rights read.
        /// </summary>
        /// <value>
        /// The standard rights read.
        /// </value>
        public const uint StandardRightsRead = 0x00020000;

        /// <summary>
        /// The synchronize access right.
        /// </summary>
        public const long Synchronize = 0x00100000L;

        /// <summary>
        /// Gets the file_ any_ access.
        /// </summary>
        /// <value>
        /// The file_ any_ access.
        /// </value>
        public const uint FileAnyAccess = 0;

        /// <summary>
        /// Gets the file_ file_ read_ data.
        /// </summary>
        /// <value>
        /// The file_ file_ read_ data.
        /// </value>
        public const uint FileReadData = (0x0001);    // file & pipe

        /// <summary>
        /// Gets the file_ file_ write_ data.
        /// </summary>
        /// <value>
        /// The file_ file_ write_ data.
        /// </value>
        public const uint FileWriteData = (0x0002);    // file & pipe

        /// <summary>
        /// Gets the file_ file_ append_ data.
        /// </summary>
        /// <value>
        /// The file_ file_ append_ data.
        /// </value>
        public const uint FileAppendData = (0x0004);    // file

        /// <summary>
        /// Gets the file_ read_ attributes.
        /// </summary>
        /// <value>
        /// The file_ read_ attributes.
        /// </value>
        public const uint FileReadAttributes = (0x0080); // all

        /// <summary>
        /// Gets the file_ write_ attributes.
        /// </summary>
        /// <value>
        /// The file_ write_ attributes.
        /// </value>
        public const uint FileWriteAttributes = (0x0100);

        /// <summary>
        /// Gets the read_ control.
        /// </summary>
        /// <value>
        /// The read_ control.
        /// </value>
        public const uint ReadControl = (0x00020000);
        
        /// <summary>
        /// Gets the open existing.
        /// </summary>
        /// <value>
        /// The open existing.
        /// </value>
        public const uint OpenExisting = 3;
        
        /// <summary>
        /// Gets the token read.
        /// </summary>
        /// <value>
        /// The token read.
        /// </value>
        public static uint TokenRead
        {
            // Equals 0x00020008: STANDARD_RIGHTS_READ combined with TOKEN_QUERY.
            get { return StandardRightsRead | TokenQuery; }
        }

        /// <summary>
        /// Gets the file_ generic_ read or FILE_GENERIC_READ.
        /// </summary>
        /// <value>
        /// The file_ generic_ read.
        /// </value>
        public const long FileGenericRead = 
                (StandardRightsRead |
                FileReadData |
                FileReadAttributes |
                FileReadEA |
                Synchronize);

        /// <summary>
        /// Gets the token assign primary.
        /// </summary>
        /// <value>
        /// The token assign primary.
        /// </value>
        public static uint TokenAssignPrimary
        {
            get { return 0x00000001; }
        }

        /// <summary>
        /// Gets the token duplicate.
        /// </summary>
        /// <value>
        /// The token duplicate.
        /// </value>
        public static uint TokenDuplicate
        {
            get { return 0x00000002; }
        }

        /// <summary>
        /// Gets the token impersonate.
        /// </summary>
        /// <value>
        /// The token impersonate.
        /// </value>
        public static uint TokenImpersonate
        {
            get { return 0x00000004; }
        }

        /// <summary>
        /// Gets the token query.
        /// </summary>
        /// <value>
        /// The token query.
        /// </value>
        public static uint TokenQuery
        {
            get { return 0x00000008; }
        }

        /// <summary>
        /// Gets the token query_ source.
        /// </summary>
        /// <value>
        /// The token query_ source.
        /// </value>
        public static uint TokenQuerySource
        {
            get { return 0x00000010; }
        }

        /// <summary>
        /// Gets the token adjust_ privileges.
        /// </summary>
        /// <value>
        /// The token adjust_ privileges.
        /// </value>
        public static uint TokenAdjustPrivileges
        {
            get { return 0x00000020; }
        }

        /// <summary>
        /// Gets the token adjust_ groups.
        /// </summary>
        /// <value>
        /// The token adjust_ groups.
        /// </value>
        public static uint TokenAdjustGroups
        {
            get { return 0x00000040; }
        }

        /// <summary>
        /// Gets the token adjust_ default.
        /// </summary>
        /// <value>
        /// The token adjust_ default.
        /// </value>
        public static uint TokenAdjustDefault
        {
            get { return 0x00000080; }
        }

        /// <summary>
        /// Gets the token adjust_ session_ id.
        /// </summary>
        /// <value>
        /// The token adjust_ session_ id.
        /// </value>
        public static uint TokenAdjustSessionId
        {
            get { return 0x00000100; }
        }

        /// <summary>
        /// Gets the token_ access.
        /// </summary>
        /// <value>
        /// The token_ access.
        /// </value>
        public static uint TokenAllAccess
        {
            get 
            { 
                // Works out to 0x000F01FF: the standard rights plus each token right from 0x1 to
                // 0x100.
                return StandardRightsRequired |
                    TokenAssignPrimary |
                    TokenDuplicate |
                    TokenImpersonate |
                    TokenQuery |
                    TokenQuerySource |
                    TokenAdjustPrivileges |
                    TokenAdjustGroups |
                    TokenAdjustDefault |
                    TokenAdjustSessionId;
            }
        }

        /// <summary>
        /// Audit Privilege - You may need this privilege if you perform operations related to auditing.
        /// </summary>
        public const string SEAuditName = "SeAuditPrivilege";

        /// <summary>
        /// Environment Privilege - You may need this privilege to modify non-volatile RAM of systems that 
        /// use this type of memory to store configuration information.
        /// </summary>
        public const string SESystemEnvironmentName = "SeSystemEnvironmentPrivilege";

        /// <summary>
        /// Shutdown Privilege - You may need this privilege to shut down a local system by using 
        /// the ExitWindowsEx function.
        /// </summary>
        public const string SEShutdownName = "SeShutdownPrivilege";

        /// <summary>
        /// The flags that are meant for SetPrivilege APIs
        /// The value is 0x00000002L.
        /// </summary>
        public const uint SEPrivilegeEnabled = 0x00000002;
    }
}

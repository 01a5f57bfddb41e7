/*
 * Exception types for privilege failures: a general elevation error that carries only a message
 * and an inner exception, and an invalid-name error that builds its own message and keeps the name
 * it was given. The CODE_ANALYSIS symbol keeps the SuppressMessage attribute in the build, since
 * that attribute is conditional on it.
 */
#define CODE_ANALYSIS

using System;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace Intel.Ixterix.Common.Privileges
{
    [Serializable]
    public class PrivilegeElevationException : Exception
    {

        public PrivilegeElevationException()
        {

        }

        public PrivilegeElevationException(string message)
            : base(message)
        {

        }

        public PrivilegeElevationException(string message, Exception inner)
            : base(message, inner)
        {

        }

        protected PrivilegeElevationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
    }

    [Serializable]
    [SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly", Justification = "Not Needed")]
    public class InvalidPrivilegeException : Exception
    {
        public InvalidPrivilegeException()
        {

        }

        /// <summary>
        /// The message is formatted with the invariant culture, so "abc" gives "Privilege Name
        /// 'abc' is invalid." on every locale.
        /// </summary>
        public InvalidPrivilegeException(string privilege, Exception ex)
            : base(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Privilege Name '{0}' is invalid.", privilege), ex)
        {
            this.RequestedPrivilege = privilege;
        }

        public InvalidPrivilegeException(string privilege)
            : base(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Privilege Name '{0}' is invalid.", privilege))
        {
            this.RequestedPrivilege = privilege;
        }

        protected InvalidPrivilegeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }

        /// <summary>
        /// Filled by the two name-taking constructors and stays null after the parameterless one.
        /// </summary>
        public string RequestedPrivilege { get; set; }
    }
}

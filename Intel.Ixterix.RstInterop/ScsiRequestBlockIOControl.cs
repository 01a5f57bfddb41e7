using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Runtime.InteropServices;

using Intel.Ixterix.Common.ManagedWrappers;

namespace Intel.Ixterix.RstInterop
{
    /// <summary>Contains information about a message passed between a miniport driver and a storport driver. 
    /// The information can also be passed between device drivers or user-mode programs.</summary>
    /// <remarks>http://msdn.microsoft.com/en-us/library/aa448842%28v=winembedded.50%29.aspx</remarks>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    [SuppressMessage("Microsoft.Usage", "CA2231:OverloadOperatorEqualsOnOverridingValueTypeEquals", Justification = "Intentional, Intel Coding Standard.")]
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Intentional, Intel Coding Standard.")]
    public struct ScsiRequestBlockIOControl
    {
        /// <summary>
        /// Field order and types define the sequential native layout: 4 + 8 + 4 × 4 = 28 bytes.
        /// Reordering or retyping fields changes what the driver receives.
        /// </summary>
        private UInt32 headerLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        private byte[] signature;
        private UInt32 timeout;
        private UInt32 controlCode;
        private UInt32 returnCode;
        private UInt32 length;

        /// <summary>Gets or sets the length in bytes of the header structure.</summary>
        public UInt32 HeaderLength
        {
            get { return headerLength; }
            set { headerLength = value; }
        }

        /// <summary>Gets or sets the signature for this structure.</summary>
        public String Signature
        {
            get
            {
                // A default-constructed struct has no array yet.
                if (signature == null) { return String.Empty; }
                // Trailing NUL padding is not trimmed, so a signature set as "ABC" reads back as
                // an 8-character string.
                return Encoding.ASCII.GetString(signature);
            }
            set
            {
                if (value == null) { value = String.Empty; }
                // Pads with NULs or truncates so the array is always exactly the 8 bytes that
                // SizeConst declares. For example, "ABC" is stored as "ABC" plus five NULs, and
                // "ABCDEFGHIJ" is stored as "ABCDEFGH". ASCII encoding gives one byte per
                // character.
                signature = Encoding.ASCII.GetBytes(value.PadRight(8, '\0').Substring(0, 8));
            }
        }

        /// <summary>Gets or sets the timeout value in seconds.</summary>
        public UInt32 Timeout
        {
            get { return timeout; }
            set { timeout = value; }
        }

        /// <summary>Gets or sets driver-defined control code.</summary>
        public UInt32 ControlCode
        {
            get { return controlCode; }
            set { controlCode = value; }
        }

        /// <summary>Gets or sets the driver-returned values after control operation completes.</summary>
        public UInt32 ReturnCode
        {
            get { return returnCode; }
            set { returnCode = value; }
        }

        /// <summary>Gets or sets the driver-returned length.</summary>
        public UInt32 Length
        {
            get { return length; }
            set { length = value; }
        }

        #region Object Equals

        /// <summary>Determines whether two <b>ScsiRequestBlockIOControl</b> objects have the same value.</summary>
        public static bool operator ==(ScsiRequestBlockIOControl left, ScsiRequestBlockIOControl right)
        {
            return left.Equals(right);
        }

        /// <summary>Determines whether two <b>ScsiRequestBlockIOControl</b> objects have different values.</summary>
        public static bool operator !=(ScsiRequestBlockIOControl left, ScsiRequestBlockIOControl right)
        {
            return !left.Equals(right);
        }

        /// <summary>Returns a value that indicates whether the current <b>ScsiRequestBlockIOControl</b> is equal to a specified object.</summary>
        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            // A boxed value of another type is never equal, even with matching bytes.
            if (!(obj is ScsiRequestBlockIOControl)) { return false; }

            return Equals((ScsiRequestBlockIOControl)obj);
        }

        /// <summary>Returns a value that indicates whether the current <b>ScsiRequestBlockIOControl</b> is equal to another <b>ScsiRequestBlockIOControl</b>.</summary>
        public bool Equals(ScsiRequestBlockIOControl info)
        {
            // Equality compares the marshaled bytes, so signature contents are compared, not array
            // references. Both buffers come from the same type, so they have the same length.
            byte[] bytes1 = StructSerializer.RawSerialize(this);
            byte[] bytes2 = StructSerializer.RawSerialize(info);
            for (int i = 0; i < bytes1.Length; ++i)
            {
                if (bytes1[i] != bytes2[i]) { return false; }
            }
            return true;
        }

        /// <summary>Returns the hash code for this <b>ScsiRequestBlockIOControl</b>.</summary>
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "Intentional, Intel Coding Standard.")]
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0", Justification = "Intentional, Intel Coding Standard.")]
        public override int GetHashCode()
        {
            // Multiplications may overflow; unchecked makes them wrap instead of throwing in
            // checked builds.
            unchecked
            {
                int result;
                result = HeaderLength.GetHashCode();
                // Hashes the decoded signature without its NUL padding, so headers whose marshalled
                // bytes are equal hash alike.
                result = (result * 397) ^ (Signature != null ? Signature.TrimEnd('\0').GetHashCode() : 0);
                result = (result * 397) ^ Timeout.GetHashCode();
                result = (result * 397) ^ ControlCode.GetHashCode();
                result = (result * 397) ^ ReturnCode.GetHashCode();
                result = (result * 397) ^ Length.GetHashCode();
                return result;
            }
        }

        #endregion
    }
}

/*
 * Mirrors a fixed-layout native volume record so it can be marshalled to and from unmanaged code,
 * and exposes each field through a property. The two text fields are held as fixed-width ASCII
 * byte arrays, which their properties pad, truncate and decode. Equality compares the serialized
 * byte images of two instances, while the hash code mixes the property values. GetMigrationPercent
 * reads a percentage out of the summary text, but only when MigrationState is not Normal.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Intel.Ixterix.Common.ManagedWrappers;
using System.Globalization;

namespace Intel.Ixterix.RstInterop {
    /// <summary>
    /// C# structs default to sequential layout, so the field declaration order below is the native
    /// layout. Reordering, adding or retyping a field shifts the offset of every later field.
    /// </summary>
    public struct VolumeInformation {
        private uint groupLength;
        /// <summary>
        /// SizeConst makes the marshaller treat this field as exactly 16 inline bytes, and the
        /// SerialNumber setter always produces exactly that many.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        private byte[] serialNumber;
        private uint targetId;
        private uint raidLevel;
        private uint bytesPerBlock;
        private uint sizeInMb;
        private uint stripSizeInKb;
        private uint numberMemberDisks;
        /// <summary>
        /// Marshalled as exactly 32 inline bytes, which the SummaryText setter always fills.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        private byte[] summaryText;
        private MapState mapState;
        private uint numberDomainsOrMirrors;
        private MigrationState migrationState;
        private uint action;
        private uint cfgStatus;
        private int arrayOrdinal;
        private RaidDevSummary summary;
        private MapState rawMapState;
        private uint volumeStatus;
        private uint cngStates;
        private uint bytesPerPhysBlock;
        private UInt16 logBlockOffset;
        private uint encryptionState;
        private uint volumeRpm;

        public uint GroupLength {
            get { return groupLength; }
            set { groupLength = value; }
        }
        public string SerialNumber{
            set
            {
                if (value == null)
                {
                    value = String.Empty;
                }
                // Padding with NUL and then cutting to 16 leaves exactly 16 characters, and ASCII
                // encodes one byte per character, so the array always matches SizeConst. For
                // example, a 20-character value keeps only its first 16 characters, and "AB"
                // becomes A, B and 14 NULs. Non-ASCII characters encode as '?'.
                serialNumber = Encoding.ASCII.GetBytes(value.PadRight(16,'\0').Substring(0,16));
            }
            // Trailing NUL padding is kept in the returned string, so "AB" set here reads back as
            // "AB" plus 14 NULs; a value never set reads as 16 NULs, as it is marshalled.
            get { return Encoding.ASCII.GetString(serialNumber ?? new byte[16]); }
        }
        public uint TargetId {
            get { return targetId; }
            set { targetId = value; }
        }
        public uint RaidLevel {
            get { return raidLevel; }
            set { raidLevel = value; }
        }
        public uint BytesPerBlock{
            get { return bytesPerBlock; }
            set { bytesPerBlock = value; }
        }
        public uint SizeInMB {
            get { return sizeInMb; }
            set { sizeInMb = value; }
        }
        public uint StripSizeInKB {
            get { return stripSizeInKb; }
            set { stripSizeInKb = value; }
        }
        public uint NumberMemberDisks {
            get { return numberMemberDisks; }
            set { numberMemberDisks = value; }
        }
        public string SummaryText {
            set
            {
                if (value == null)
                {
                    value = String.Empty;
                }
                // Works like the serial number setter, but with a width of 32. The NUL padding
                // also appears when SummaryText is read, and GetMigrationPercent removes it by
                // cutting at '%'.
                summaryText = Encoding.ASCII.GetBytes(value.PadRight(32, '\0').Substring(0, 32));
            }
            get { return Encoding.ASCII.GetString(summaryText ?? new byte[32]); }
        }
        public MapState MapState {
            get { return mapState; }
            set { mapState = value; }
        }
        public uint NumberDomainsOrMirrors {
            get { return numberDomainsOrMirrors; }
            set { numberDomainsOrMirrors = value; }
        }
        public MigrationState MigrationState {
            get { return migrationState; }
            set { migrationState = value; }
        }
        public uint Action {
            get { return action; }
            set { action = value; }
        }
        public uint ConfigStatus {
            get { return cfgStatus; }
            set { cfgStatus = value; }
        }
        public int ArrayOrdinal {
            get { return arrayOrdinal; }
            set { arrayOrdinal = value; }
        }
        public RaidDevSummary Summary {
            get { return summary; }
            set { summary = value; }
        }
        public MapState RawMapState {
            get { return rawMapState; }
            set { rawMapState = value; }
        }
        public uint VolumeStatus {
            get { return volumeStatus; }
            set { volumeStatus = value; }
        }
        public uint CngStates {
            get { return cngStates; }
            set { cngStates = value; }
        }
        public uint BytesPerPhysBlock {
            get { return bytesPerPhysBlock; }
            set { bytesPerPhysBlock = value; }
        }
        public UInt16 LogBlockOffset {
            get { return logBlockOffset; }
            set { logBlockOffset = value; }
        }
        public uint EncryptionState {
            get { return encryptionState; }
            set { encryptionState = value; }
        }
        public uint VolumeRpm {
            get { return volumeRpm; }
            set { volumeRpm = value; }
        }
        /// <summary>
        /// A struct can never be null, so both operators simply forward to
        /// Equals(VolumeInformation).
        /// </summary>
        public static bool operator ==(VolumeInformation left, VolumeInformation right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(VolumeInformation left, VolumeInformation right)
        {
            return !left.Equals(right);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Null and boxed values of any other type give false. A boxed VolumeInformation is
            // unboxed and compared byte by byte.
            return !(obj is VolumeInformation) ? false : Equals((VolumeInformation)obj);
        }

        public bool Equals(VolumeInformation info)
        {
            // Comparing serialized bytes means every field, including the raw text arrays, must
            // match exactly. Because the setters pad with NUL, values set as "AB" and "AB\0"
            // produce identical bytes and compare equal.
            var thisBytes = StructSerializer.RawSerialize(this);
            var infoBytes = StructSerializer.RawSerialize(info);
            return thisBytes.SequenceEqual(infoBytes);
        }

        public override int GetHashCode()
        {
            // unchecked lets the repeated multiply by 397 wrap on overflow instead of throwing
            // when the build checks arithmetic.
            unchecked
            {
                int hashCode = GroupLength.GetHashCode();
                hashCode = (hashCode * 397) ^ (SerialNumber != null ? SerialNumber.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ TargetId.GetHashCode();
                hashCode = (hashCode * 397) ^ RaidLevel.GetHashCode();
                hashCode = (hashCode * 397) ^ BytesPerBlock.GetHashCode();
                hashCode = (hashCode * 397) ^ SizeInMB.GetHashCode();
                hashCode = (hashCode * 397) ^ StripSizeInKB.GetHashCode();
                hashCode = (hashCode * 397) ^ NumberMemberDisks.GetHashCode();
                hashCode = (hashCode * 397) ^ (SummaryText != null ? SummaryText.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ MapState.GetHashCode();
                hashCode = (hashCode * 397) ^ NumberDomainsOrMirrors.GetHashCode();
                hashCode = (hashCode * 397) ^ MigrationState.GetHashCode();
                hashCode = (hashCode * 397) ^ Action.GetHashCode();
                hashCode = (hashCode * 397) ^ ConfigStatus.GetHashCode();
                // ArrayOrdinal is already an int, so it is mixed in directly without calling
                // GetHashCode.
                hashCode = (hashCode * 397) ^ ArrayOrdinal;
                hashCode = (hashCode * 397) ^ Summary.GetHashCode();
                hashCode = (hashCode * 397) ^ RawMapState.GetHashCode();
                hashCode = (hashCode * 397) ^ VolumeStatus.GetHashCode();
                hashCode = (hashCode * 397) ^ CngStates.GetHashCode();
                hashCode = (hashCode * 397) ^ BytesPerPhysBlock.GetHashCode();
                hashCode = (hashCode * 397) ^ LogBlockOffset.GetHashCode();
                hashCode = (hashCode * 397) ^ EncryptionState.GetHashCode();
                hashCode = (hashCode * 397) ^ VolumeRpm.GetHashCode();
                return hashCode;
            }
        }

        public decimal GetMigrationPercent() {
            // -1 is a sentinel meaning no migration is in progress, so callers must check for it
            // before treating the result as a percentage.
            if (MigrationState == MigrationState.Normal) {
                return -1;
            }
            var summaryText = SummaryText;
            // Keeps the text after the first ':'. If there is no ':', IndexOf returns -1, the
            // start index becomes 0, and the whole string is kept.
            summaryText = summaryText.Substring(summaryText.IndexOf(':') + 1);
            // Cuts the text at the first '%', which also drops the trailing NUL padding. If no '%'
            // exists, IndexOf returns -1 and Substring throws ArgumentOutOfRangeException.
            summaryText = summaryText.Substring(0, summaryText.IndexOf('%'));
            // For summary text "X: 42.5%", the remaining text is " 42.5", which parses to 42.5;
            // the default number style allows the leading space. The invariant culture makes '.'
            // the decimal separator on every locale, and text that is not numeric throws
            // FormatException.
            return decimal.Parse(summaryText, CultureInfo.InvariantCulture);
        }
    }
}

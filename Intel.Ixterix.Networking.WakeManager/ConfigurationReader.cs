namespace Intel.Ixterix.Networking.WakeManager
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text.RegularExpressions;
    using Intel.Ixterix.ConfigurationProviders;

    /// <summary>
    /// Wake Manager configuration file reader used for wakemanager configuration file inputs.
    /// </summary>
    internal class ConfigurationReader : IConfigurationReader
    {
        /// <summary>
        /// The length of a binary MAC address, in bytes.
        /// </summary>
        private const uint LengthOfBinaryMac = 6;

        /// <summary>
        /// The format of a textual MAC address, MAC-48, in 6 two-hex-digit numbers separated by dashes 
        /// (i.e.: 00-11-22-AA-BB-CC).
        /// </summary>
        private const string FormatOfMacAddress =
            "^[0-9a-fA-F][0-9a-fA-F]-[0-9a-fA-F][0-9a-fA-F]-[0-9a-fA-F][0-9a-fA-F]-[0-9a-fA-F][0-9a-fA-F]-"
            + "[0-9a-fA-F][0-9a-fA-F]-[0-9a-fA-F][0-9a-fA-F]$";

        /// <summary>
        /// The configuration File reader
        /// </summary>
        private ConfigurationProvider reader;

        /// <summary>
        /// The object has been successfully initialized.
        /// </summary>
        private bool isInitialized;

        /// <summary>
        /// The target system identifier.
        /// </summary>
        private string systemId;

        /// <summary>
        /// The target system MAC address(es).
        /// </summary>
        private List<byte[]> serverMacs;

        /// <summary>
        /// Sets the default configuration file path.
        /// </summary>
        /// <param name="filePath">Full path to where the configuration File should reside</param>
        /// <exception cref="ArgumentNullException">Thrown when input parameter is null.</exception>
        /// <exception cref="ArgumentException">Thrown when the File is missing or is missing the required values.
        /// </exception>
        public void InitializeConfigurationReader(string filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }

            if (!File.Exists(filePath))
            {
                throw new ArgumentException("File is not present", "filePath");
            }

            this.isInitialized = false;
            this.serverMacs = new List<byte[]>();
            this.reader = new LocalStorageProvider(filePath);

            List<string> macListStrings = null;
            // The whole key set is scanned so that a missing key leaves the list null instead of
            // throwing from the indexer. If the key appears more than once, the last match wins.
            foreach (string key in this.reader.Keys)
            {
                if (key.Equals("ServerMacAddressList"))
                {
                    // The stored value must be a List<string>; any other type makes this cast
                    // throw InvalidCastException rather than ArgumentException.
                    macListStrings = (List<string>)this.reader[key];
                }
            }

            ////if macListStrings is null, then the key "ServerMacAddressList" was not in the provided configuration File.
            if (macListStrings == null)
            {
                throw new ArgumentException("File specified does not contain MAC addresses", "filePath");
            }

            // Entries that do not match the MAC-48 pattern are silently skipped rather than
            // rejected, so a file with some bad entries still succeeds as long as one entry is
            // valid.
            foreach (string mac in macListStrings)
            {
                if (Regex.IsMatch(mac, FormatOfMacAddress))
                {
                    byte[] macBytes = new byte[LengthOfBinaryMac];
                    int charIndex = 0;
                    int byteIndex = 0;
                    // Walks the 17-character text two hex digits at a time and skips single
                    // dashes, so "00-11-22-AA-BB-CC" fills bytes 0x00, 0x11, 0x22, 0xAA, 0xBB and
                    // 0xCC in order. The regex match above guarantees every Substring call sees
                    // two hex digits.
                    while (charIndex < mac.Length - 1 && byteIndex < macBytes.Length)
                    {
                        if (mac[charIndex] != '-')
                        {
                            macBytes[byteIndex] = Convert.ToByte(mac.Substring(charIndex, 2), 16);
                            byteIndex++;
                            charIndex += 2;
                        }
                        else
                        {
                            ////skip '-'s
                            charIndex += 1;
                        }
                    }

                    this.serverMacs.Add(macBytes);
                }
            }

            // Reached when the key exists but every entry failed the pattern, or the list was
            // empty.
            if (this.serverMacs.Count == 0)
            {
                throw new ArgumentException("File specified does not contain MAC addresses", "filePath");
            }

            // The "as" cast turns a value of the wrong type into null, so it is reported the same
            // way as a missing identifier.
            this.systemId = this.reader["SystemIdentifier"] as string;
            if (this.systemId == null)
            {
                throw new ArgumentException("File specified does not contain System Identifier", "filePath");
            }

            // Set only after every check has passed, so a failed call leaves the getters throwing,
            // also after a successful earlier call.
            this.isInitialized = true;
        }

        /// <summary>
        /// Gets the MAC addresses of the server configured for Wake Manager.
        /// </summary>
        /// <returns>The server MAC addresses.</returns>
        /// <exception cref="InvalidOperationException">Thrown when object has not been successfully initialized.
        /// </exception>
        public List<byte[]> GetServerMacAddresses()
        {
            if (!this.isInitialized)
            {
                throw new InvalidOperationException("Object not successfully initialized");
            }

            return this.serverMacs;
        }

        /// <summary>
        /// Gets the system identifier of the server configured for Wake Manager.
        /// </summary>
        /// <returns>The server system identifier.</returns>
        /// <exception cref="InvalidOperationException">Thrown when object has not been successfully initialized.
        /// </exception>
        public string GetSystemIdentifier()
        {
            if (!this.isInitialized)
            {
                throw new InvalidOperationException("Object not successfully initialized");
            }

            return this.systemId;
        }

        /// <summary>
        /// Undoes the work done in InitializeConfigurationReader.
        /// </summary>
        public void CleanupConfigurationReader()
        {
            ////cleanup
            this.serverMacs = null;
            // Once this is false the getters throw again until the reader is initialized once
            // more.
            this.isInitialized = false;
        }
    }
}

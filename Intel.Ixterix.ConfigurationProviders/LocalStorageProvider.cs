namespace Intel.Ixterix.ConfigurationProviders
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Linq;

    /// <summary>
    /// Keeps settings in a text file, one "Name = value" a line. A value is a string, "int: 5"
    /// (an int) or "list: a, b" (a List&lt;string&gt;); "string: " keeps a string that starts with
    /// one of these words. Empty lines and lines starting with '#' are skipped. A setting missing
    /// from the file is read from the parent provider.
    /// </summary>
    public class LocalStorageProvider : ConfigurationProvider
    {
        private const string IntPrefix = "int:";
        private const string ListPrefix = "list:";
        private const string StringPrefix = "string:";

        /// <summary>
        /// The provider read for settings this file does not hold
        /// </summary>
        private readonly ConfigurationProvider parentProvider;

        /// <summary>
        /// Guards the settings and the file
        /// </summary>
        private readonly object synchronizationLock = new object();

        /// <summary>
        /// The settings of the file, loaded at first use
        /// </summary>
        private Dictionary<string, object> values;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalStorageProvider"/> class.
        /// </summary>
        /// <param name="fileName">The file holding the settings</param>
        public LocalStorageProvider(string fileName) : this(null, fileName)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalStorageProvider"/> class.
        /// </summary>
        /// <param name="parentProvider">The provider read for settings the file does not hold, or null</param>
        /// <param name="fileName">The file holding the settings</param>
        public LocalStorageProvider(ConfigurationProvider parentProvider, string fileName)
        {
            this.parentProvider = parentProvider;
            this.FileName = fileName;
        }

        public override ICollection<string> Keys
        {
            get
            {
                List<string> keys;
                lock (this.synchronizationLock)
                {
                    keys = this.Values.Keys.ToList();
                }

                if (this.parentProvider != null)
                {
                    keys.AddRange(this.parentProvider.Keys.Except(keys));
                }

                return keys;
            }
        }

        /// <summary>
        /// Gets the name of the file holding the settings
        /// </summary>
        protected string FileName { get; private set; }

        /// <summary>
        /// Gets the settings of the file, loading them at first use
        /// </summary>
        private Dictionary<string, object> Values
        {
            get { return this.values ?? (this.values = this.Load()); }
        }

        public override object Read(string key)
        {
            lock (this.synchronizationLock)
            {
                object value;
                if (this.Values.TryGetValue(key, out value))
                {
                    return value;
                }
            }

            return this.parentProvider == null ? null : this.parentProvider.Read(key);
        }

        public override void Write(string key, object value)
        {
            lock (this.synchronizationLock)
            {
                this.Values[key] = value;
                this.Save();
            }
        }

        public override void Remove(string key)
        {
            lock (this.synchronizationLock)
            {
                if (this.Values.Remove(key))
                {
                    this.Save();
                }
            }
        }

        /// <summary>
        /// Opens the file backing the settings
        /// </summary>
        /// <param name="openMode">Indicates the mode in which to open the file</param>
        /// <param name="readWriteAccess">Indicates the permissions to request when opening the file</param>
        /// <returns>The opened file</returns>
        protected virtual FileStream LoadFileStream(FileMode openMode, FileAccess readWriteAccess)
        {
            var directory = Path.GetDirectoryName(Path.GetFullPath(this.FileName));
            if (readWriteAccess != FileAccess.Read && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            return new FileStream(this.FileName, openMode, readWriteAccess);
        }

        private static object Parse(string text)
        {
            if (text.StartsWith(IntPrefix, StringComparison.Ordinal))
            {
                return int.Parse(text.Substring(IntPrefix.Length).Trim(), CultureInfo.InvariantCulture);
            }

            if (text.StartsWith(ListPrefix, StringComparison.Ordinal))
            {
                return text.Substring(ListPrefix.Length).Split(',').Select(item => item.Trim()).Where(item => item.Length > 0).ToList();
            }

            return text.StartsWith(StringPrefix, StringComparison.Ordinal) ? text.Substring(StringPrefix.Length).TrimStart() : text;
        }

        private static string Format(object value)
        {
            if (value is int)
            {
                return IntPrefix + " " + ((int)value).ToString(CultureInfo.InvariantCulture);
            }

            var list = value as IEnumerable<string>;
            if (list != null && !(value is string))
            {
                return ListPrefix + " " + string.Join(", ", list);
            }

            var text = Convert.ToString(value, CultureInfo.InvariantCulture);
            return new[] { IntPrefix, ListPrefix, StringPrefix }.Any(prefix => text.StartsWith(prefix, StringComparison.Ordinal))
                ? StringPrefix + " " + text
                : text;
        }

        private Dictionary<string, object> Load()
        {
            var result = new Dictionary<string, object>();
            FileStream stream;
            try
            {
                stream = this.LoadFileStream(FileMode.Open, FileAccess.Read);
            }
            catch (Exception ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException || ex is IsolatedStorageException)
            {
                return result;
            }

            using (var reader = new StreamReader(stream))
            {
                string line;
                int lineNumber = 0;
                while ((line = reader.ReadLine()) != null)
                {
                    lineNumber++;
                    line = line.Trim();
                    if (line.Length == 0 || line[0] == '#')
                    {
                        continue;
                    }

                    int separator = line.IndexOf('=');
                    if (separator <= 0)
                    {
                        throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "{0}({1}): expected 'Name = value'", this.FileName, lineNumber));
                    }

                    result[line.Substring(0, separator).Trim()] = Parse(line.Substring(separator + 1).Trim());
                }
            }

            return result;
        }

        private void Save()
        {
            using (var writer = new StreamWriter(this.LoadFileStream(FileMode.Create, FileAccess.Write)))
            {
                foreach (var pair in this.values.Where(pair => pair.Value != null))
                {
                    writer.WriteLine("{0} = {1}", pair.Key, Format(pair.Value));
                }
            }
        }
    }
}

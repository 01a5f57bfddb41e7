namespace Intel.Ixterix.ConfigurationProviders
{
    using System.Collections.Generic;

    /// <summary>
    /// A store of named settings
    /// </summary>
    public abstract class ConfigurationProvider
    {
        /// <summary>
        /// Gets the names of the settings this provider holds
        /// </summary>
        public abstract ICollection<string> Keys { get; }

        /// <summary>
        /// Gets or sets a setting; a missing setting reads as null
        /// </summary>
        /// <param name="key">The name of the setting</param>
        public object this[string key]
        {
            get { return this.Read(key); }
            set { this.Write(key, value); }
        }

        /// <summary>
        /// Reads a setting
        /// </summary>
        /// <param name="key">The name of the setting</param>
        /// <returns>The value, or null when the setting is missing</returns>
        public abstract object Read(string key);

        /// <summary>
        /// Writes a setting
        /// </summary>
        /// <param name="key">The name of the setting</param>
        /// <param name="value">The value to store</param>
        public abstract void Write(string key, object value);

        /// <summary>
        /// Removes a setting; a missing setting is ignored
        /// </summary>
        /// <param name="key">The name of the setting</param>
        public abstract void Remove(string key);
    }
}

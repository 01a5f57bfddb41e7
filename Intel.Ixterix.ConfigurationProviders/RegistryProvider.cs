namespace Intel.Ixterix.ConfigurationProviders
{
    using System.Collections.Generic;

    using Microsoft.Win32;

    /// <summary>
    /// Keeps settings as the values of a registry key
    /// </summary>
    public class RegistryProvider : ConfigurationProvider
    {
        /// <summary>
        /// The key whose values are the settings
        /// </summary>
        private readonly RegistryKey key;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistryProvider"/> class.
        /// </summary>
        /// <param name="key">The key whose values are the settings; its owner disposes it</param>
        public RegistryProvider(RegistryKey key)
        {
            this.key = key;
        }

        public override ICollection<string> Keys
        {
            get { return this.key.GetValueNames(); }
        }

        public override object Read(string key)
        {
            return this.key.GetValue(key);
        }

        public override void Write(string key, object value)
        {
            this.key.SetValue(key, value);
            this.key.Flush();
        }

        public override void Remove(string key)
        {
            this.key.DeleteValue(key, false);
            this.key.Flush();
        }
    }
}

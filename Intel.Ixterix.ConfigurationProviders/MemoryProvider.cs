namespace Intel.Ixterix.ConfigurationProviders
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Keeps settings in memory
    /// </summary>
    public class MemoryProvider : ConfigurationProvider
    {
        /// <summary>
        /// The settings, guarded by locking on itself
        /// </summary>
        private readonly IDictionary<string, object> values;

        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryProvider"/> class with no settings.
        /// </summary>
        public MemoryProvider() : this(new Dictionary<string, object>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryProvider"/> class.
        /// </summary>
        /// <param name="values">The initial settings, copied</param>
        public MemoryProvider(IDictionary<string, object> values)
        {
            this.values = new Dictionary<string, object>(values);
        }

        public override ICollection<string> Keys
        {
            get { lock (this.values) { return this.values.Keys.ToList(); } }
        }

        public override object Read(string key)
        {
            lock (this.values)
            {
                object value;
                return this.values.TryGetValue(key, out value) ? value : null;
            }
        }

        public override void Write(string key, object value)
        {
            lock (this.values)
            {
                this.values[key] = value;
            }
        }

        public override void Remove(string key)
        {
            lock (this.values)
            {
                this.values.Remove(key);
            }
        }
    }
}

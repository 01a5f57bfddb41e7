namespace Intel.Ixterix.Common
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    using Intel.Ixterix.Logging;

    /// <summary>
    /// An object used to parse the command line arguments in a manner that allows them to be read as a indexed dictionary.
    /// </summary>
    public class CommandLineParser : ICommandLineParser
    {
        /// <summary>
        /// A dictionary containing a key-value representation of the arguments provided via the command line.
        /// </summary>
        private readonly IDictionary<string, string> dictionary;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandLineParser"/> class.
        /// </summary>
        public CommandLineParser()
        {
            // Keys compare case-insensitively, so --Debug and --debug collide; the first one is
            // kept and the later Add throws.
            dictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Initialize();
        }

        /// <summary>
        /// Gets the collection of parsed parameters.
        /// </summary>
        public IDictionary<string, string> Parameters
        {
            get
            {
                return dictionary;
            }
        }

        /// <summary>
        /// Parses the command line arguments.
        /// </summary>
        private void Initialize()
        {
            // Element 0 is the program path. It is skipped like every other argument that does not
            // start with "--".
            var arguments = Environment.GetCommandLineArgs();

            // Parse out the arguments into option/value groupings
            var parsedValues = arguments.Select(argument => argument.Split(new[] { ':' }, 2));
            
            foreach (var option in parsedValues)
            {
                try
                {
                    // The key is everything before the first colon, and TrimStart then strips
                    // every leading dash. The value is everything after the first colon, e.g.
                    // --path:C:\a gives "C:\a".
                    var key = option[0];
                    
                    // Ignore anything that isn't an option
                    if (!key.StartsWith("--", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // Trim off the leading '--'
                    key = key.TrimStart('-');
                    
                    // If there is no value specified, then assume it was a special case switch (i.e. '--debug')
                    dictionary.Add(key, (1 == option.Length) ? "enabled" : option[1]);
                }
                catch (Exception ex)
                {
                    // A duplicate key makes Add throw ArgumentException. It is logged here and
                    // parsing continues with the next argument.
                    LoggingManager.Logger.LogError(ex);
                }
            }
        }
    }
}

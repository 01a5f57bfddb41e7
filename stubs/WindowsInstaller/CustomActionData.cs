// Stand-in for Windows Installer's Microsoft.Deployment.WindowsInstaller.CustomActionData, for SelveTra's custom actions.
namespace Microsoft.Deployment.WindowsInstaller
{
    using System.Collections.Generic;

    /// <summary>
    /// The "Key=Value;Key=Value" data the installer hands a deferred custom action
    /// </summary>
    public class CustomActionData
    {
        private readonly Dictionary<string, string> data = new Dictionary<string, string>();

        public CustomActionData(string keyValueList)
        {
            foreach (string pair in keyValueList.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                int separator = pair.IndexOf('=');
                this.data[separator < 0 ? pair : pair.Substring(0, separator)] = separator < 0 ? string.Empty : pair.Substring(separator + 1);
            }
        }

        /// <summary>
        /// Gets a value; a missing key throws KeyNotFoundException
        /// </summary>
        public string this[string key]
        {
            get { return this.data[key]; }
        }
    }
}

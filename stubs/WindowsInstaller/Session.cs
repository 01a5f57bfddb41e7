// Stand-in for Windows Installer's Microsoft.Deployment.WindowsInstaller.Session, for SelveTra's custom actions.
namespace Microsoft.Deployment.WindowsInstaller
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// The installer session a custom action runs in: its properties and its log
    /// </summary>
    public class Session
    {
        private readonly IDictionary<string, string> properties;

        /// <param name="properties">The session's properties; the action's changes are written back here</param>
        public Session(IDictionary<string, string> properties)
        {
            this.properties = properties;
        }

        /// <summary>
        /// Gets or sets a property; an undefined property reads as ""
        /// </summary>
        public string this[string property]
        {
            get
            {
                string value;
                return this.properties.TryGetValue(property, out value) ? value : string.Empty;
            }

            set
            {
                this.properties[property] = value;
            }
        }

        /// <summary>
        /// Gets the data of a deferred custom action, from the CustomActionData property
        /// </summary>
        public CustomActionData CustomActionData
        {
            get { return new CustomActionData(this["CustomActionData"]); }
        }

        /// <summary>
        /// Writes a line to the installer log (here: standard output)
        /// </summary>
        public void Log(string format, params object[] args)
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, format, args));
        }
    }
}

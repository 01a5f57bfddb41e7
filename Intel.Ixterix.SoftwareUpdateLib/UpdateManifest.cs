/*
 * Parses an update manifest XML stream into one UpdateManifest per Update element under the root,
 * in document order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Intel.Ixterix.SoftwareUpdateLib
{
    /// <summary>
    /// One update entry of the manifest:
    /// <![CDATA[
    /// <Manifest>
    ///   <Update ProductName="..." Version="2.0.0.0" PublishDate="2024-05-01" InstallParameters="/quiet">
    ///     <Download Language="en" Url="http://host/setup.exe" />
    ///   </Update>
    /// </Manifest>
    /// ]]>
    /// </summary>
    public class UpdateManifest
    {
        public string ProductName { get; private set; }

        public Version UpdateVersion { get; private set; }

        public DateTime PublishDate { get; private set; }

        public string InstallParameters { get; private set; }

        /// <summary>
        /// Package address by language name.
        /// </summary>
        public Dictionary<string, Uri> DownloadLocations { get; private set; }

        public static IList<UpdateManifest> ProcessManifestFile(Stream manifest)
        {
            // ToList runs the parse here, so bad input throws from this call. A missing Version,
            // PublishDate, Url or Language throws, as do a Url that is not an absolute address and
            // a Language repeated within one Update. A missing ProductName or InstallParameters
            // just gives null.
            return XDocument.Load(manifest).Root.Elements("Update").Select(update => new UpdateManifest
            {
                ProductName = (string)update.Attribute("ProductName"),
                UpdateVersion = new Version((string)update.Attribute("Version")),
                PublishDate = (DateTime)update.Attribute("PublishDate"),
                InstallParameters = (string)update.Attribute("InstallParameters"),
                DownloadLocations = update.Elements("Download").ToDictionary(d => (string)d.Attribute("Language"), d => new Uri((string)d.Attribute("Url")))
            }).ToList();
        }
    }
}

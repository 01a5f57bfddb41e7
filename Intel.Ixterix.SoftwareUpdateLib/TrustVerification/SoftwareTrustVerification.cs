using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace Intel.Ixterix.SoftwareUpdateLib.TrustVerification
{
    /// <summary>
    /// Checks the Authenticode signature of a PE file with SignedCms and X509Chain, which work the
    /// same on Mono as on Windows.
    /// </summary>
    public class SoftwareTrustVerification
    {
        private readonly X509Certificate2Collection trustedCertificates = new X509Certificate2Collection();

        /// <param name="trustedCertificateData">Certificates in DER or PEM form.</param>
        public SoftwareTrustVerification(IEnumerable<byte[]> trustedCertificateData)
        {
            foreach (var data in trustedCertificateData)
            {
                trustedCertificates.Add(new X509Certificate2(data));
            }
        }

        /// <summary>
        /// True when the file's signature is valid and the digest it signs is the file's own.
        /// </summary>
        public bool VerifyFileSignature(FileStream file)
        {
            byte[] image;
            int directory;
            try
            {
                var signature = ReadSignature(file, out image, out directory);
                if (signature == null)
                {
                    return false;
                }

                signature.CheckSignature(true);

                // The signed content ends with the digest of the image.
                var signedContent = signature.ContentInfo.Content;
                using (var hash = HashAlgorithm.Create(signature.SignerInfos[0].DigestAlgorithm.FriendlyName))
                {
                    var digest = ImageDigest(image, directory, hash);
                    return signedContent.Skip(signedContent.Length - digest.Length).SequenceEqual(digest);
                }
            }
            catch (CryptographicException e)
            {
                Trace.TraceError("Signature check of {0} failed - {1}", file.Name, e.Message);
                return false;
            }
        }

        /// <summary>
        /// True when the signer's certificate chains to one of the trusted certificates.
        /// </summary>
        public bool VerifyFileTrustChain(FileStream file)
        {
            byte[] image;
            int directory;
            var signature = ReadSignature(file, out image, out directory);
            if (signature == null)
            {
                return false;
            }

            var chain = new X509Chain();
            // The trusted certificates need not be installed as roots: a chain to one of them is what
            // counts. Revocation is not looked up: Mono fails every chain whose revocation it can't
            // find locally, whatever the flags say.
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
            chain.ChainPolicy.ExtraStore.AddRange(trustedCertificates);
            chain.ChainPolicy.ExtraStore.AddRange(signature.Certificates);
            if (!chain.Build(signature.SignerInfos[0].Certificate))
            {
                return false;
            }

            return chain.ChainElements.Cast<X509ChainElement>().Any(element => trustedCertificates.Find(X509FindType.FindByThumbprint, element.Certificate.Thumbprint, false).Count > 0);
        }

        /// <summary>
        /// Reads the whole image and decodes its certificate table; null when it has none.
        /// </summary>
        private static SignedCms ReadSignature(FileStream file, out byte[] image, out int directory)
        {
            var memory = new MemoryStream();
            file.Position = 0;
            file.CopyTo(memory);
            image = memory.ToArray();

            // The certificate table is entry 4 of the optional header's data directory, which starts
            // 96 bytes (PE32) or 112 bytes (PE32+) into that header.
            int header = BitConverter.ToInt32(image, 0x3C) + 24;
            directory = header + (BitConverter.ToUInt16(image, header) == 0x20B ? 112 : 96) + 32;
            int table = BitConverter.ToInt32(image, directory);
            if (table == 0)
            {
                return null;
            }

            // WIN_CERTIFICATE: length, revision and type, then the PKCS #7 SignedData.
            var signature = new SignedCms();
            signature.Decode(image.Skip(table + 8).Take(BitConverter.ToInt32(image, table) - 8).ToArray());
            return signature;
        }

        /// <summary>
        /// The Authenticode digest covers the image except its checksum, the certificate table entry
        /// and the certificate table.
        /// </summary>
        private static byte[] ImageDigest(byte[] image, int directory, HashAlgorithm hash)
        {
            int checksum = BitConverter.ToInt32(image, 0x3C) + 24 + 64;
            int table = BitConverter.ToInt32(image, directory);
            int end = table + BitConverter.ToInt32(image, directory + 4);
            hash.TransformBlock(image, 0, checksum, null, 0);
            hash.TransformBlock(image, checksum + 4, directory - checksum - 4, null, 0);
            hash.TransformBlock(image, directory + 8, table - directory - 8, null, 0);
            hash.TransformFinalBlock(image, end, image.Length - end);
            return hash.Hash;
        }
    }
}

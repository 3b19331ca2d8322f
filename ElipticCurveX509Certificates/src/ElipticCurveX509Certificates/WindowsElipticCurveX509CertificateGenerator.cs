/*
 * Generates self-signed EC certificates on Windows through CNG. Create makes an exportable CNG key
 * of the requested ECDSA or ECDH algorithm, self-signs a request with it and returns a certificate
 * reloaded from PFX. For ECDH keys it takes only the public certificate and attaches the CNG key
 * handle with a crypt32 call, so the PFX export carries the private key.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32.SafeHandles;
using SecureArrays;

namespace ElipticCurveX509Certificates
{
    internal class WindowsElipticCurveX509CertificateGenerator : ElipticCurveX509CertificateGenerator
    {
        internal enum CertContextPropId
        {
            /// <summary>
            /// Property id passed to CertSetCertificateContextProperty to attach or detach an
            /// NCrypt key handle on a certificate context.
            /// </summary>
            CERT_NCRYPT_KEY_HANDLE_PROP_ID = 78
        }

        [Flags]
        internal enum CertSetPropertyFlags
        {
            None = 0
        }

        /// <summary>
        /// Sets a property on a native certificate context; it returns false on failure, and
        /// because SetLastError is true the cause can be read with Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool CertSetCertificateContextProperty(IntPtr pCertContext, CertContextPropId dwPropId, CertSetPropertyFlags dwFlags, SafeNCryptKeyHandle pvData);

        public override X509Certificate2 Create(SupportedAlgorithms algorithm, string cn, TimeSpan lifeSpan)
        {
            // Plaintext export is allowed so the key can be written into the PFX exports below.
            CngKeyCreationParameters cngKeyCreationParameters = new CngKeyCreationParameters()
            {
                ExportPolicy = CngExportPolicies.AllowPlaintextExport
            };

            CngAlgorithm cngAlgorithm;

            switch (algorithm)
            {
                case SupportedAlgorithms.ECDH_256:
                    cngAlgorithm = CngAlgorithm.ECDiffieHellmanP256;
                    break;
                case SupportedAlgorithms.ECDH_384:
                    cngAlgorithm = CngAlgorithm.ECDiffieHellmanP384;
                    break;
                case SupportedAlgorithms.ECDH_521:
                    cngAlgorithm = CngAlgorithm.ECDiffieHellmanP521;
                    break;
                case SupportedAlgorithms.ECDSA_P256:
                    cngAlgorithm = CngAlgorithm.ECDsaP256;
                    break;
                case SupportedAlgorithms.ECDSA_P384:
                    cngAlgorithm = CngAlgorithm.ECDsaP384;
                    break;
                case SupportedAlgorithms.ECDSA_P521:
                    cngAlgorithm = CngAlgorithm.ECDsaP521;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(SupportedAlgorithms));
            }

            // The CNG key, whether ECDH or ECDSA, is wrapped in ECDsaCng so it can be passed to
            // CreateCertificateRequest.
            using (ECDsaCng ecdsaCng = new ECDsaCng(CngKey.Create(cngAlgorithm, null, cngKeyCreationParameters)))
            {
                var request = CreateCertificateRequest(ecdsaCng, cn);
                DateTimeOffset utcNow = DateTimeOffset.UtcNow;
                using (X509Certificate2 publicKey = request.CreateSelfSigned(utcNow, utcNow.Add(lifeSpan)))
                {
                    switch (algorithm)
                    {
                        case SupportedAlgorithms.ECDH_256:
                        case SupportedAlgorithms.ECDH_384:
                        case SupportedAlgorithms.ECDH_521:
                            //ECDiffieHellman keys cannot be used to sign certificates and so we merge in the private key
                            return MateECDsaPrivateKey(publicKey.Export(X509ContentType.Cert), ecdsaCng.Key);
                        default:
                            // ECDSA certificates already hold their key; exporting to PFX with no
                            // password and reloading as exportable separates the result from
                            // publicKey, which the using block disposes.
                            return new X509Certificate2(publicKey.Export(X509ContentType.Pfx), (string)null, X509KeyStorageFlags.Exportable);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a certificate from the DER bytes rawData plus privateKey: the key handle is
        /// attached to a temporary certificate context, the pair is exported to PFX, the handle is
        /// detached again, and a fresh exportable certificate is loaded from the PFX bytes.
        /// </summary>
        private static X509Certificate2 MateECDsaPrivateKey(byte[] rawData, CngKey privateKey)
        {
            using (X509Certificate2 x509Certificate2 = new X509Certificate2(rawData))
            {
                var safeHandle = privateKey.Handle;
                if (!CertSetCertificateContextProperty(x509Certificate2.Handle, CertContextPropId.CERT_NCRYPT_KEY_HANDLE_PROP_ID, CertSetPropertyFlags.None, safeHandle))
                {
                    throw new CryptographicException(Marshal.GetLastWin32Error());
                }
                
                byte[] key = null;
                try
                {
                    key = x509Certificate2.Export(X509ContentType.Pfx);

                    //Release the handle before we create the new X509Certificate 
                    safeHandle = new SafeNCryptKeyHandle();
                    // Setting an empty SafeNCryptKeyHandle clears the property on the temporary
                    // context before it is disposed.
                    if (!CertSetCertificateContextProperty(x509Certificate2.Handle, CertContextPropId.CERT_NCRYPT_KEY_HANDLE_PROP_ID, CertSetPropertyFlags.None, safeHandle))
                    {
                        throw new CryptographicException(Marshal.GetLastWin32Error());
                    }

                    return new X509Certificate2(key, (string)null, X509KeyStorageFlags.Exportable);
                }
                finally
                {
                    // Runs whether or not the export or the second property call throws; key is
                    // still null if the export itself failed.
                    SecureArray.Zero(key);
                }
            }
        }
    }
}

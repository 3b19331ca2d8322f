/*
 * Adds an extension that turns an EC certificate with a private key into an ECDiffieHellman
 * instance, checking the key type, the presence of a private key and, for CNG keys, the algorithm
 * group.
 */
using System.Security.Cryptography.X509Certificates;
using System;
using System.Linq;

namespace System.Security.Cryptography.X509Certificates
{
    public static class X509Extensions
    {
        public static ECDiffieHellman GenerateECDiffieHellman(this X509Certificate2 x509Certificate)
        {
            // Compares OID friendly names, so a certificate whose public key is not ECC is
            // rejected.
            if (x509Certificate.PublicKey.Oid.FriendlyName != Oid.FromFriendlyName("ECC", OidGroup.All).FriendlyName)
            {
                throw new ArgumentException("Certificate must be of type ECC", nameof(x509Certificate));
            }

            if (!x509Certificate.HasPrivateKey)
            {
                throw new ArgumentException("Certificate does not contain a private key", nameof(x509Certificate));
            }

            ECDsa ecdsaKey = x509Certificate.GetECDsaPrivateKey();

            if (ecdsaKey == null)
            {
                throw new InvalidOperationException("Failed to get ECDSa key");
            }

            if (ecdsaKey is ECDsaCng ecdsaCng)
            {
                if (ecdsaCng.Key.AlgorithmGroup != CngAlgorithmGroup.ECDiffieHellman)
                {
                    throw new InvalidOperationException($"AlgorithmGroup must be {CngAlgorithmGroup.ECDiffieHellman}");
                }

                return new ECDiffieHellmanCng(ecdsaCng.Key);
            }

            // Non-CNG keys are converted by exporting their private parameters and importing them
            // into a new ECDiffieHellman on the same curve.
            return System.Security.Cryptography.ECDiffieHellman.Create(ecdsaKey.ExportParameters(true));
        }
    }
}

/*
 * Holds the request setup shared by both platform generators; each subclass creates its own EC
 * key, passes it here with the subject name, then self-signs the request in Create.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;


namespace ElipticCurveX509Certificates
{
    public abstract class ElipticCurveX509CertificateGenerator : IElipticCurveX509CertificateGenerator
    {
        protected CertificateRequest CreateCertificateRequest(ECDsa ecdsaKey, string cn)
        {
            // The request is signed with SHA-256 and carries two non-critical extensions: key
            // usage for digital signature and data encipherment, and basic constraints marking it
            // as not a CA.
            CertificateRequest request = new CertificateRequest(
                cn,
                ecdsaKey,
                System.Security.Cryptography.HashAlgorithmName.SHA256
                )
            {
                CertificateExtensions =
                {
                    new X509KeyUsageExtension(X509KeyUsageFlags.DataEncipherment | X509KeyUsageFlags.DigitalSignature, false),
                    new X509BasicConstraintsExtension(false, false, 0, false)
                }
            };

            return request;
        }

        public abstract X509Certificate2 Create(SupportedAlgorithms algorithm, string cn, TimeSpan lifeSpan);
    }
}

/*
 * Generates self-signed EC certificates off Windows with the portable ECDsa API, picking the curve
 * from the requested algorithm and returning a certificate that carries its private key.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace ElipticCurveX509Certificates
{
    internal class NonWindowsElipticCurveX509CertificateGenerator : ElipticCurveX509CertificateGenerator
    {
        public override X509Certificate2 Create(SupportedAlgorithms algorithm, string cn, TimeSpan lifeSpan)
        {
            ECCurve eCCurve;

            // ECDH and ECDSA choices map to the same NIST curve, so both produce an ECDsa key; for
            // example, ECDH_384 yields a P-384 ECDsa key.
            switch (algorithm)
            {
                case SupportedAlgorithms.ECDSA_P256:
                case SupportedAlgorithms.ECDH_256:
                    eCCurve = ECCurve.NamedCurves.nistP256;
                    break;
                case SupportedAlgorithms.ECDSA_P384:
                case SupportedAlgorithms.ECDH_384:
                    eCCurve = ECCurve.NamedCurves.nistP384;
                    break;
                case SupportedAlgorithms.ECDSA_P521:
                case SupportedAlgorithms.ECDH_521:
                    eCCurve = ECCurve.NamedCurves.nistP521;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(SupportedAlgorithms));
            }

            using (ECDsa ecdsaKey = ECDsa.Create(eCCurve))
            {
                var request = CreateCertificateRequest(ecdsaKey, cn);
                DateTimeOffset utcNow = DateTimeOffset.UtcNow;
                // The certificate is exported to PFX and reloaded with an empty password as
                // exportable, so the returned object holds the private key apart from ecdsaKey,
                // which the using block disposes.
                return new X509Certificate2(request.CreateSelfSigned(utcNow, utcNow.Add(lifeSpan)).Export(X509ContentType.Pfx), string.Empty, X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.Exportable);
            }
        }
    }
}

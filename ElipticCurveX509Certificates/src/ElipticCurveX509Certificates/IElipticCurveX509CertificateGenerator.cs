/*
 * Contract for generating a self-signed EC certificate from an algorithm, subject name and
 * lifetime.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace ElipticCurveX509Certificates
{
    public interface IElipticCurveX509CertificateGenerator
    {
        X509Certificate2 Create(SupportedAlgorithms algorithm, string cn, TimeSpan lifeSpan);
    }
}

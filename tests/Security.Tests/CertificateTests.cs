/*
 * Tests the elliptic-curve certificate generator: the subject, issuer, curve, key usage, CA flag
 * and lifetime of what it makes, and its rejection of a bad algorithm value. It also tests ECDH
 * key agreement built from its certificates, including refusal of certificates without a usable EC
 * private key.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ElipticCurveX509Certificates;
using Xunit;

namespace Security.Tests
{
    public class CertificateTests
    {
        /// <summary>
        /// xUnit builds a new class instance per test, so every test gets its own generator.
        /// </summary>
        private readonly IElipticCurveX509CertificateGenerator generator = new ElipticCurveX509CertificateGeneratorFactory().Create();

        [Theory]
        [InlineData(SupportedAlgorithms.ECDSA_P384, "1.3.132.0.34")]
        [InlineData(SupportedAlgorithms.ECDH_256, "1.2.840.10045.3.1.7")]
        public void GeneratorMakesSelfSignedCertificateOnTheMembersCurve(SupportedAlgorithms algorithm, string curveOid)
        {
            // Taken before creation so the NotAfter lower bound below cannot run ahead of the
            // generator's own clock reading.
            var before = DateTime.UtcNow;

            using (var cert = generator.Create(algorithm, "CN=Generator Test", TimeSpan.FromDays(30)))
            using (var key = cert.GetECDsaPrivateKey())
            {
                Assert.Equal("CN=Generator Test", cert.Subject);
                Assert.Equal(cert.Subject, cert.Issuer);
                Assert.Equal(curveOid, key.ExportParameters(true).Curve.Oid.Value);
                Assert.Equal(X509KeyUsageFlags.DataEncipherment | X509KeyUsageFlags.DigitalSignature,
                    cert.Extensions.OfType<X509KeyUsageExtension>().Single().KeyUsages);
                Assert.False(cert.Extensions.OfType<X509BasicConstraintsExtension>().Single().CertificateAuthority);
                // The one-second slack allows for certificate times kept to whole seconds; the
                // upper bound uses the clock read after creation.
                Assert.InRange(cert.NotAfter.ToUniversalTime(), before.AddDays(30).AddSeconds(-1), DateTime.UtcNow.AddDays(30));
            }
        }

        [Fact]
        public void GeneratorRefusesUnknownAlgorithm()
        {
            // Casts a bare integer to the enum; the generator must throw rather than make a
            // certificate.
            Assert.Throws<ArgumentOutOfRangeException>(() => generator.Create((SupportedAlgorithms)99, "CN=Generator Test", TimeSpan.FromDays(1)));
        }

        [Fact]
        public void CertificateKeysAgreeOnOneSecret()
        {
            using (var a = generator.Create(SupportedAlgorithms.ECDH_384, "CN=A", TimeSpan.FromDays(1)))
            using (var b = generator.Create(SupportedAlgorithms.ECDH_384, "CN=B", TimeSpan.FromDays(1)))
            using (var dhA = a.GenerateECDiffieHellman())
            using (var dhB = b.GenerateECDiffieHellman())
            {
                // Each side combines its own private key with the other's public key; equal
                // results show the two certificates' keys agree on one secret.
                Assert.Equal(dhA.DeriveKeyMaterial(dhB.PublicKey), dhB.DeriveKeyMaterial(dhA.PublicKey));
            }
        }

        [Fact]
        public void GenerateECDiffieHellmanRefusesPublicOnlyAndRsaCertificates()
        {
            var now = DateTimeOffset.UtcNow;
            using (var cert = generator.Create(SupportedAlgorithms.ECDH_256, "CN=A", TimeSpan.FromDays(1)))
            using (var publicOnly = X509CertificateLoader.LoadCertificate(cert.RawData))
            using (var rsa = RSA.Create(2048))
            using (var rsaCert = new CertificateRequest("CN=Rsa", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(now, now.AddDays(1)))
            {
                Assert.Throws<ArgumentException>(() => publicOnly.GenerateECDiffieHellman());
                Assert.Throws<ArgumentException>(() => rsaCert.GenerateECDiffieHellman());
            }
        }
    }
}

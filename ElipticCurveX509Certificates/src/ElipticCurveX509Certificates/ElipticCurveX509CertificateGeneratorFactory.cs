/*
 * Picks a generator by the running OS: the CNG-based Windows generator on Windows, and the
 * portable ECDsa-based generator everywhere else.
 */
using System.Runtime.InteropServices;

namespace ElipticCurveX509Certificates
{
    public sealed class ElipticCurveX509CertificateGeneratorFactory : IElipticCurveX509CertificateGeneratorFactory
    {
        public IElipticCurveX509CertificateGenerator Create()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return new WindowsElipticCurveX509CertificateGenerator();
            }

            return new NonWindowsElipticCurveX509CertificateGenerator();
        }
    }
}

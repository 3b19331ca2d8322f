/*
 * Contract for obtaining a generator suited to the current platform.
 */
namespace ElipticCurveX509Certificates
{
    public interface IElipticCurveX509CertificateGeneratorFactory
    {
        IElipticCurveX509CertificateGenerator Create();
    }
}

/*
 * Key algorithms the generators accept; each names a NIST curve size.
 */
namespace ElipticCurveX509Certificates
{
    public enum SupportedAlgorithms
    {
        ECDSA_P256,
        ECDSA_P384,
        ECDSA_P521,
        ECDH_256,
        ECDH_384,
        ECDH_521
    }
}

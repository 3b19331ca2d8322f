/*
 * Produces a reproducible key from an elliptic-curve certificate kept in the current user's
 * personal store, creating and storing that certificate on first use. Get first tries TryLoadCert,
 * otherwise generates, adds and reloads the certificate, then derives key material through
 * Diffie-Hellman.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ElipticCurveX509Certificates;
using SecureArrays;

namespace CrossPlatformProtectedData
{
	public class KeyGenerator : IKeyGenerator
	{
		private const string CN = "CN=Protected Data Key";
		private const int ProtectedDataCertificateLifespanDays = 3650;
		private readonly IElipticCurveX509CertificateGenerator elipticCurveX509CertificateGenerator;

		/// <summary>
		/// Each read of this property builds a new generator with a fresh factory.
		/// </summary>
		public static IKeyGenerator Instance => new KeyGenerator(new ElipticCurveX509CertificateGeneratorFactory());

		private KeyGenerator(IElipticCurveX509CertificateGeneratorFactory factory)
		{
			this.elipticCurveX509CertificateGenerator = factory.Create();
		}
		
		public SecureArray<byte> Get()
		{
			if(!TryLoadCert(out X509Certificate2 cert))
			{
				cert = elipticCurveX509CertificateGenerator.Create(SupportedAlgorithms.ECDH_521, CN, TimeSpan.FromDays(ProtectedDataCertificateLifespanDays));
				using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
				{
					store.Open(OpenFlags.ReadWrite);
					store.Add(cert);
				}

				// The certificate is read back from the store, and if no match is found the key
				// cannot be produced.
				if(!TryLoadCert(out cert))
				{
					throw new InvalidOperationException("Failed to load key for data protection");
				}
			}

			using (cert)
			{
				using(var keydh = cert.GenerateECDiffieHellman())
				{
					// Agreeing the key with its own public key gives the same bytes on every call
					// for the same stored certificate.
					return keydh.DeriveKeyMaterial(keydh.PublicKey).ToSecureArray();
				}
			}
		}

		private bool TryLoadCert(out X509Certificate2 cert)
		{
			cert = null;
			using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
			{
				store.Open(OpenFlags.ReadOnly);
				// Passing false includes expired certificates as matches, and only the first match
				// is used.
				var certs = store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, CN, false);
				if(certs.Count > 0)
				{
					cert = certs[0];
				}
			}

			return cert != null;
		}
	}
}

/*
 * Checks that KeyGenerator yields a stable 32-byte key backed by a certificate in the user's
 * store. It also checks that encryptor keys from separate instances decrypt each other's
 * ciphertext.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using CrossPlatformProtectedData;
using KeyProvider;
using Microsoft.AspNetCore.DataProtection.AuthenticatedEncryption;
using Microsoft.AspNetCore.DataProtection.KeyManagement;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Security.Tests
{
    // One class, so that its tests never race to create the certificate in the user's store.
    public class KeyTests
    {
        [Fact]
        public void KeyGeneratorDerivesTheSameKeyFromTheStoredCertificate()
        {
            // Two separate Get calls must return equal buffers, so a second call reproduces the
            // first call's key.
            using (var first = KeyGenerator.Instance.Get())
            using (var second = KeyGenerator.Instance.Get())
            using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                Assert.Equal(32, first.Length);
                Assert.Equal(first.Buffer, second.Buffer);
                store.Open(OpenFlags.ReadOnly);
                // The final false lets Find return certificates that fail chain validation, such
                // as a self-signed one.
                Assert.NotEmpty(store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, "CN=Protected Data Key", false));
            }
        }

        [Fact]
        public void KeysOfTwoInstancesDecryptEachOthersCiphertext()
        {
            RoundTrip(new AuthenticatedEncryptorFactory(NullLoggerFactory.Instance), () => AuthenticatedEncryptorKey.Instance);
            RoundTrip(new ManagedAuthenticatedEncryptorFactory(NullLoggerFactory.Instance), () => ManagedAuthenticatedEncryptorKey.Instance);
        }

        /// <summary>
        /// Encrypts with one encryptor and decrypts with another built from a second instance()
        /// call; the two-byte AAD must be identical for both.
        /// </summary>
        private static void RoundTrip(IAuthenticatedEncryptorFactory factory, Func<IKey> instance)
        {
            var plaintext = Encoding.UTF8.GetBytes("protected text");
            var aad = new ArraySegment<byte>(new byte[] { 1, 2 });

            var ciphertext = factory.CreateEncryptorInstance(instance()).Encrypt(new ArraySegment<byte>(plaintext), aad);

            Assert.Equal(plaintext, factory.CreateEncryptorInstance(instance()).Decrypt(new ArraySegment<byte>(ciphertext), aad));
        }
    }
}

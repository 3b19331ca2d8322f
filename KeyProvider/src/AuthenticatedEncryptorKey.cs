/*
 * Supplies a data-protection key whose descriptor pairs a default
 * AuthenticatedEncryptorConfiguration (AES-256-CBC with HMACSHA256) with the master key held by
 * KeyBase.
 */
using CrossPlatformProtectedData;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.DataProtection.AuthenticatedEncryption;
using Microsoft.AspNetCore.DataProtection.AuthenticatedEncryption.ConfigurationModel;
using Microsoft.AspNetCore.DataProtection.KeyManagement;

namespace KeyProvider
{
    public class AuthenticatedEncryptorKey : KeyBase
    {
        readonly AuthenticatedEncryptorConfiguration configuration;

        /// <summary>
        /// Each read builds a new key from the shared KeyGenerator.Instance instead of caching one.
        /// </summary>
        public static IKey Instance => new AuthenticatedEncryptorKey(KeyGenerator.Instance);

        public AuthenticatedEncryptorKey(IKeyGenerator keyGenerator) : base(keyGenerator)
        {
            this.configuration = new AuthenticatedEncryptorConfiguration();
        }

        /// <summary>
        /// A fresh descriptor is built on every access, reusing the same configuration object.
        /// </summary>
        public override IAuthenticatedEncryptorDescriptor Descriptor =>
            new AuthenticatedEncryptorDescriptor(this.configuration, this.MasterKey.Value);
    }
}

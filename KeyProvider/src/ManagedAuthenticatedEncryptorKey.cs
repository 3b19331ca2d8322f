/*
 * Supplies a data-protection key like AuthenticatedEncryptorKey, but its descriptor uses
 * ManagedAuthenticatedEncryptorConfiguration, whose defaults select the managed Aes type with a
 * 256-bit key and HMACSHA256.
 */
using CrossPlatformProtectedData;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.DataProtection.AuthenticatedEncryption;
using Microsoft.AspNetCore.DataProtection.AuthenticatedEncryption.ConfigurationModel;
using Microsoft.AspNetCore.DataProtection.KeyManagement;

namespace KeyProvider
{
    public class ManagedAuthenticatedEncryptorKey : KeyBase
    {
        readonly ManagedAuthenticatedEncryptorConfiguration configuration;

        /// <summary>
        /// Like the non-managed variant, each read returns a new instance built from
        /// KeyGenerator.Instance.
        /// </summary>
        public static IKey Instance => new ManagedAuthenticatedEncryptorKey(KeyGenerator.Instance);

        public ManagedAuthenticatedEncryptorKey(IKeyGenerator keyGenerator) : base(keyGenerator)
        {
            this.configuration = new ManagedAuthenticatedEncryptorConfiguration();
        }

        /// <summary>
        /// MasterKey.Value is read on every access, so each descriptor carries whatever master key
        /// KeyBase holds at that moment.
        /// </summary>
        public override IAuthenticatedEncryptorDescriptor Descriptor =>
            new ManagedAuthenticatedEncryptorDescriptor(this.configuration, this.MasterKey.Value);
    }
}

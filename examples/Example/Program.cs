/*
 * Decodes the single command-line argument through secure arrays and prints it. Then it encrypts
 * and decrypts the same text with each of two encryptor key providers. Exit code 1 flags a wrong
 * argument count; 0 flags a completed run.
 */
using System;
using System.Text;
using KeyProvider;
using Microsoft.AspNetCore.DataProtection.AuthenticatedEncryption;
using Microsoft.AspNetCore.DataProtection.KeyManagement;
using Microsoft.Extensions.Logging.Abstractions;

internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.WriteLine("usage: dotnet run --project examples/Example -- \"<text>\"");
            return 1;
        }

        // The byte array is disposed after the char array, since using blocks unwind innermost
        // first; each wipes its buffer when disposed.
        using (var bytes = Encoding.UTF8.GetBytes(args[0]).ToSecureArray(Encoding.UTF8))
        using (var chars = bytes.ToSecureCharArray())
        {
            Console.WriteLine("decoded: " + new string(chars.Buffer));
        }

        // The master key comes from the certificate that KeyGenerator keeps in CurrentUser/My.
        RoundTrip("AuthenticatedEncryptorKey", new AuthenticatedEncryptorFactory(NullLoggerFactory.Instance), () => AuthenticatedEncryptorKey.Instance, args[0]);
        RoundTrip("ManagedAuthenticatedEncryptorKey", new ManagedAuthenticatedEncryptorFactory(NullLoggerFactory.Instance), () => ManagedAuthenticatedEncryptorKey.Instance, args[0]);
        return 0;
    }

    /// <summary>
    /// Calls instance() once per encryptor, so the ciphertext is decrypted by a separate encryptor
    /// built from a newly fetched key. The empty AAD segment goes to both calls, because decryption
    /// needs the same AAD used to encrypt.
    /// </summary>
    private static void RoundTrip(string name, IAuthenticatedEncryptorFactory factory, Func<IKey> instance, string text)
    {
        var aad = new ArraySegment<byte>(Array.Empty<byte>());
        var ciphertext = factory.CreateEncryptorInstance(instance()).Encrypt(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), aad);
        Console.WriteLine($"{name}: ciphertext {ciphertext.Length} bytes");
        var plaintext = factory.CreateEncryptorInstance(instance()).Decrypt(new ArraySegment<byte>(ciphertext), aad);
        Console.WriteLine($"{name}: decrypted by a fresh instance: {Encoding.UTF8.GetString(plaintext)}");
    }
}

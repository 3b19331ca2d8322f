/*
 * Contract for objects that supply key bytes in a SecureArray.
 */
using SecureArrays;

namespace CrossPlatformProtectedData
{
	public interface IKeyGenerator
	{
		SecureArray<byte> Get();
	}
}

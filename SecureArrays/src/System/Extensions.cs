/*
 * Copies a plain array into a new SecureArray, or into a SecureByteArray that keeps an encoding
 * for later decoding, then hands the source array to SecureArray.Zero.
 */
using System.Text;
using SecureArrays;

namespace System
{
    public static class Extensions
    {
        public static SecureArray<T> ToSecureArray<T>(this T[] array) where T : struct
        {
            if (null == array)
                throw new System.ArgumentNullException(nameof(array));
            try
            {
                var secureArray = new SecureArray<T>(array.Length);
                System.Array.Copy(array, 0, secureArray.Buffer, 0, array.Length);
                return secureArray;
            }
            finally
            {
                // This sits in finally, so the source reaches Zero after a successful copy and
                // also when allocation or the copy throws.
                SecureArray.Zero(array);
            }
        }

        /// <summary>
        /// This is the byte-only overload. The encoding is stored as given and first used when
        /// ToSecureCharArray decodes.
        /// </summary>
        public static SecureByteArray ToSecureArray(this byte[] array, Encoding encoding)
        {
            if (null == array)
                throw new System.ArgumentNullException(nameof(array));
            try
            {
                var secureArray = new SecureByteArray(array.Length, encoding);
                System.Array.Copy(array, 0, secureArray.Buffer, 0, array.Length);
                return secureArray;
            }
            finally
            {
                SecureArray.Zero(array);
            }
        }
    }
}

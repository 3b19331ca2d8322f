using System.Text;

namespace SecureArrays
{
    /// <summary>
    /// Array of Byte numeric values optimized for fast encoding/decoding into objects of Char type such as a character like 'A'.
    /// </summary>
    public class SecureByteArray : SecureArray<byte>
    {
        private readonly Encoding encoding;

        /// <summary>
        /// The encoding is only stored here and is used later by ToSecureCharArray.
        /// </summary>
        public SecureByteArray(long length, System.Text.Encoding encoding, bool noswap = true) : base(length, noswap)
        {
            this.encoding = encoding;
        }

        public System.Text.Encoding Encoding => encoding;



        /// <summary>
        /// Decodes <see cref="SecureByteArray"/> into Char.
        /// </summary>
        /// <returns>The decoded result.</returns>
        public unsafe SecureArray<char> ToSecureCharArray()
        {
            // Counting first sizes the protected char array exactly, so no intermediate managed
            // string or char array holds the decoded text.
            int charCount = Encoding.GetCharCount(Buffer);
            var decoded = new SecureArray<char>(charCount);
            // An empty Buffer gives charCount 0 and an empty result.
            if (charCount == 0)
                return decoded;
            fixed (byte* pBytesBuffer = Buffer)
            {
                // Both buffers stay pinned while decoding so the pointer overload writes straight
                // into the protected array.
                fixed (char*  pCharBuffer = decoded.Buffer)
                {
#pragma warning disable S3247 // Duplicate casts should not be made
                    Encoding.GetChars(pBytesBuffer, Buffer.Length, pCharBuffer, charCount);
#pragma warning restore S3247 // Duplicate casts should not be made
                }
            }
            return decoded;
        }
    }

}

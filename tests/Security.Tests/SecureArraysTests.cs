/*
 * Tests that SecureArray wipes its buffer on dispose and that ToSecureArray copies, then zeroes,
 * its source. It also tests that UTF-8 bytes decode to chars, that empty input works and that null
 * input is refused.
 */
using System;
using System.Text;
using SecureArrays;
using Xunit;

namespace Security.Tests
{
    public class SecureArraysTests
    {
        [Fact]
        public void BufferHoldsZerosAfterDispose()
        {
            var array = new SecureArray<int>(4);
            for (int i = 0; i < array.Length; i++)
                array[i] = int.MaxValue;
            // The buffer reference is kept so its contents can be checked after Dispose.
            var buffer = array.Buffer;

            array.Dispose();

            Assert.Equal(new int[4], buffer);
        }

        [Fact]
        public void ToSecureArrayCopiesAndWipesTheSource()
        {
            var source = new long[] { 1, 2, long.MaxValue };

            using (var secure = source.ToSecureArray())
            {
                Assert.Equal(new long[] { 1, 2, long.MaxValue }, secure.Buffer);
                Assert.Equal(new long[3], source);
            }
        }

        [Fact]
        public void ToSecureCharArrayDecodesMultiByteUtf8()
        {
            // Mixes 2-, 3- and 4-byte UTF-8 sequences; the last becomes a surrogate pair in chars.
            const string text = "Grüße, 鍵 🔑";

            using (var bytes = Encoding.UTF8.GetBytes(text).ToSecureArray(Encoding.UTF8))
            using (var chars = bytes.ToSecureCharArray())
            {
                Assert.Equal(text, new string(chars.Buffer));
            }
        }

        [Fact]
        public void EmptyArrayDecodesToEmptyResult()
        {
            // SecureArray.Init skips pinning for zero bytes, so this checks the empty path from
            // bytes through to chars.
            using (var bytes = new byte[0].ToSecureArray(Encoding.UTF8))
            using (var chars = bytes.ToSecureCharArray())
            {
                Assert.Equal(0, chars.Length);
            }
        }

        [Fact]
        public void NullArrayIsRefused()
        {
            Assert.Throws<ArgumentNullException>(() => ((int[])null).ToSecureArray());
            Assert.Throws<ArgumentNullException>(() => ((byte[])null).ToSecureArray(Encoding.UTF8));
        }
    }
}

namespace SecureArrays
{
    /// <summary>
    /// Object-oriented wrapper around a managed array for a built-in numeric type, <see cref="System.Char"/> or <see cref="System.Byte"/>. 
    /// </summary>
    /// <remarks>The array is zero-ed on dispose.</remarks>
    /// <typeparam name="T">Any IComparble type.</typeparam>
    public class SecureArray<T> : SecureArray
    {
        /// <summary>
        /// Element count as passed to the constructor, kept as Int64 so arrays beyond Int32 range
        /// can be described.
        /// </summary>
        private readonly long size;

        /// <summary>
        /// Creates a managed array with the specified size and initializes it to its default value.
        /// </summary>
        /// <param name="size">Size of the array.</param>
        /// <param name="noswap">Format pages swap in Windows or fill zero-mapped pages in Linux.</param>
        public SecureArray(long size, bool noswap = true)
        {
            Buffer = new T[size];
            // Init receives the size in bytes, so 16 chars give 32 bytes; the element count is
            // kept separately in size.
            Init(Buffer, BuiltInTypeElementSize<T>() * size, noswap);
            this.size = size;
        }

        /// <summary>
        /// Managed array allocated by the constructor. 
        /// </summary>
        public T[] Buffer { get; }

        /// <summary>
        /// Length of buffer as Int32.
        /// </summary>
        public int Length => System.Convert.ToInt32(size);

        /// <summary>
        /// Length of buffer as Int64.
        /// </summary>
        public long LengthLong => size;

        /// <summary>
        /// Gets or sets element in <see cref="Buffer"/> at the specified index.
        /// </summary>
        /// <param name="i">Index of the element.</param>
        /// <returns></returns>
        public T this[int i]
        {
            // Indexing goes straight to Buffer, so an out-of-range index throws
            // IndexOutOfRangeException.
            get { return Buffer[i]; }

            set { Buffer[i] = value; }
        }
    }
}

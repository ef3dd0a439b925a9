namespace E {
    /// <summary>
    /// HeapElement with caching of key and heap position.
    /// </summary>
    internal sealed class HWT {
        /// <summary>
        /// Cached key value
        /// </summary>
        internal int key;
        /// <summary>node of the element </summary>
        internal SN node;
        /// <summary>value given at creation </summary>
        internal int value;
        /// <summary>
        /// actual heap index
        /// </summary>
        internal int index;
        /// <summary>
        /// The key and index are not set here; insert fills them in.
        /// </summary>
        internal HWT(SN o, int k) {
            node = o;
            value = k;
        }
    }
}

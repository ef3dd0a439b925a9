namespace i {
    /// <summary>
    /// Sealed, so this remains the final implementation; nothing can derive from it.
    /// </summary>
    internal sealed class LFImpl : LF {

        /// <summary>
        /// Creates an instance of the class.
        /// </summary>
        public LFImpl() {
        }
    }
}

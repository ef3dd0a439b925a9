namespace zaldaNia.Algorithms {

    /// <summary>
    /// Holds list elements in a doubly-linked list.
    /// </summary>
    public sealed class ListCell {
        #region "Fields"

        /// <summary>
        /// Next cell in the list. It is null for the last cell.
        /// </summary>
        internal ListCell successor;
        /// <summary>
        /// Previous cell in the list. It is null for the first cell.
        /// </summary>
        internal ListCell predecessor;
        /// <summary>
        /// The payload. It is exposed unchanged through Info, and a cell may hold null.
        /// </summary>
        internal object info;

        #endregion

        /// <summary>
        /// Cells are created only inside the assembly, so only the owning list links them.
        /// </summary>
        internal ListCell(object info) {
            this.info = info;
        }

        /// <summary>
        /// Return next list cell. The successor to the last list element is <code>null</code>.
        /// </summary>
        /// <returns>The succeeding element or <code>null</code></returns>
        public ListCell Succ() {
            return successor;
        }

        /// <summary>
        /// Return previous list cell. The predecessor to the first list element is <code>null</code>.
        /// </summary>
        /// <returns>The preceding element or <code>null</code></returns>
        public ListCell Pred() {
            return predecessor;
        }

        /// <summary>
        /// Query the object stored within this list cell
        /// </summary>
        /// <returns>The object stored within this list cell</returns>
        public object Info 
        {
            get { return info; }
            set { info = value; }
        }
    }
}

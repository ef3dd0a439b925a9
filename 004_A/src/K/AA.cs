namespace K {
    using System.Collections.Generic;

    /// <summary>
    /// Provides an (ordered) set of nodes.
    /// </summary>
    public class AA : NL,
            System.Collections.Generic.IEnumerable<AW> {
        /// <summary>
        /// Returns a node specific enumerator instance.
        /// </summary>
        /// <returns>A node specific enumerator instance.</returns>
        public virtual AU U() {
            // Each call builds a new cursor over this list and returns it through the AU
            // interface.
            return new AA.NodeCursor(this);
        }

        /// <summary>
        /// Specialized enumerator for node sets.
        /// </summary>
        internal sealed class NodeCursor : NL.UF, AU {
            /// <summary>
            /// Returns the current node.
            /// </summary>
            /// <returns>The current node.</returns>
            public AW Node {
                get {
                    // The cast throws InvalidCastException if the current element is not an AW; a
                    // null element comes back as null.
                    return (AW)q;
                }
            }
            /// <summary>
            /// Makes the successor of the current node the new current node.
            /// </summary>
            public void Nu() {
                // U is read only after u() has run, so the check sees the state u() leaves;
                // swapping the two steps would test the old position.
                u();
                if ( !U ) {
                    this.Ng();
                }
            }
            /// <summary>
            /// Makes the predecessor of the current node the new current node.
            /// </summary>
            public void NF() {
                // Same order as in Nu: F() runs first, then U is checked.
                F();
                if ( !U ) {
                    this.NN();
                }
            }
            internal NodeCursor(AA a) : base(a) {
                // H is set only after the base constructor returns, so code run by that
                // constructor sees it unassigned.
                H = a;
            }
        }

        /// <summary>
        /// Initializes a new, empty instance of the <see cref="AA"/> class.
        /// </summary>
        public AA() : base() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AA"/>
        /// class that contains the specified enumerable of nodes.
        /// </summary>
        /// <param name="e">The enumerable of nodes to initialize elements from.</param>
        public AA(AU e) : base(e) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AA"/>
        /// class that contains the specified enumerable of nodes.
        /// </summary>
        /// <param name="l">The sorted list to initialize elements from.</param>
        /// <param name="c">The comparer to be used for the list.</param>
        public AA(AU l, Nt c)
            : base( l, c ) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AA"/>
        /// class that contains elements copied from the specified collection.
        /// </summary>
        /// <param name="c">The collection to initialize elements from.</param>
        public AA(AP c) : base( c ) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AA"/>
        /// class that contains the specified node.
        /// </summary>
        /// <param name="v">The node to initialize elements from.</param>
        public AA(AW v) : base() {
            P(v);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AA"/>
        /// class that contains the specified array of nodes.
        /// </summary>
        /// <param name="a">The array of nodes to initialize elements from.</param>
        public AA(AW[] a) : base() {
            // A null array throws at a.Length, and an empty one leaves the list empty. P is called
            // once per element in array order, repeats and nulls included.
            for ( int i = 0; i < a.Length; i++ ) {
                P(a[i]);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AA"/>
        /// class that contains elements copied from the specified node list.
        /// </summary>
        /// <param name="l">The node list whose elements are copied to the new list.</param>
        public AA(AA l) : this( l.U() ) {
        }

        /// <summary>
        /// This operator returns the first node of the list.
        /// </summary>
        public virtual AW w() {
            // Declared virtual rather than override, so this w() hides NL's; a call through an NL
            // reference runs NL's w() instead.
            return (AW)this.T;
        }

        /// <summary>
        /// This operator returns the first node of the list.
        /// </summary>
        public virtual AW HK() {
            // base.w() calls NL's version directly, bypassing this class's w() and any override of
            // it.
            return (AW)base.w();
        }

        /// <summary>
        /// Gets all nodes in the collection.
        /// </summary>
        public virtual AW[] HJ() {
            // The array gets length A and is passed to y; the cast fails at run time if y returns
            // an array of another type.
            return (AW[])this.y(new AW[A]);
        }

        #region IEnumerable<AW> Members

        /// <inheritdoc/>
        public System.Collections.Generic.IEnumerator<AW> GetEnumerator() {
            return new AY.wk<AW>(I());
        }

        #endregion
    }
}

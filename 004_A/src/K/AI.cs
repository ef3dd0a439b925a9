namespace K {
    using System.Collections.Generic;

    /// <summary>
    /// Provides an (ordered) set of edges.
    /// </summary>
    public class AI : NL,
            System.Collections.Generic.IEnumerable<Nz> {
        /// <summary>
        /// Returns a edge specific enumerator instance.
        /// </summary>
        /// <returns>A edge specific enumerator instance.</returns>
        public virtual AN U() {
            // Each call builds a new cursor over this list and returns it through the AN
            // interface.
            return new AI.EdgeCursor(this);
        }

        /// <summary>
        /// Specialized enumerator for edge sets.
        /// </summary>
        internal sealed class EdgeCursor : NL.UF, AN {
            /// <summary>
            /// Returns the current edge.
            /// </summary>
            /// <returns>The current edge.</returns>
            public Nz Edge {
                get {
                    // The cast throws InvalidCastException if the current element is not an Nz; a
                    // null element comes back as null.
                    return (Nz)q;
                }
            }
            /// <summary>
            /// Makes the successor of the current edge the new current edge.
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
            /// Makes the predecessor of the current edge the new current edge.
            /// </summary>
            public void NF() {
                // Same order as in Nu: F() runs first, then U is checked.
                F();
                if ( !U ) {
                    this.NN();
                }
            }
            internal EdgeCursor(AI a) : base(a) {
                // f is set only after the base constructor returns, so code run by that
                // constructor sees it unassigned.
                f = a;
            }
        }

        /// <summary>
        /// Initializes a new, empty instance of the <see cref="AI"/> class.
        /// </summary>
        public AI() : base() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AI"/>
        /// class that contains the specified array of edges.
        /// </summary>
        /// <param name="a">The array of edges to initialize elements from.</param>
        public AI(Nz[] a) : base() {
            // A null array throws at a.Length, and an empty one leaves the list empty. P is called
            // once per element in array order, repeats and nulls included.
            for ( int i = 0; i < a.Length; i++ ) {
                P(a[i]);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AI"/>
        /// class that contains the specified enumerable of edges.
        /// </summary>
        /// <param name="e">The enumerable of edges to initialize elements from.</param>
        public AI(AN e) : base(e) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AI"/>
        /// class that contains the specified enumerable of edges.
        /// </summary>
        /// <param name="l">The sorted list to initialize elements from.</param>
        /// <param name="c">The comparer to be used for the list.</param>
        public AI(AN l, Nt c)
            : base( l, c ) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AI"/>
        /// class that contains elements copied from the specified collection.
        /// </summary>
        /// <param name="c">The collection to initialize elements from.</param>
        public AI(AP c) : base( c ) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AI"/>
        /// class that contains the specified edge.
        /// </summary>
        /// <param name="v">The edge to initialize elements from.</param>
        public AI(Nz v) : base() {
            P(v);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AI"/>
        /// class that contains elements copied from the specified edge list.
        /// </summary>
        /// <param name="l">The edge list whose elements are copied to the new list.</param>
        public AI(AI l) : this( l.U() ) {
        }

        /// <summary>
        /// This operator returns the first edge of the list.
        /// </summary>
        public virtual Nz w() {
            // Declared virtual rather than override, so this w() hides NL's; a call through an NL
            // reference runs NL's w() instead.
            return (Nz)this.T;
        }

        /// <summary>
        /// This operator returns the first edge of the list.
        /// </summary>
        public virtual Nz HK() {
            // base.w() calls NL's version directly, bypassing this class's w() and any override of
            // it.
            return (Nz)base.w();
        }

        /// <summary>
        /// Gets all edges in the collection.
        /// </summary>
        public virtual Nz[] HJ() {
            // The array gets length A and is passed to y; the cast fails at run time if y returns
            // an array of another type.
            return (Nz[])this.y(new Nz[A]);
        }

        #region IEnumerable<Nz> Members

        /// <inheritdoc/>
        public System.Collections.Generic.IEnumerator<Nz> GetEnumerator() {
            return new AY.wk<Nz>(I());
        }

        #endregion
    }
}

/*
 * Creates tree nodes and edges in a KsK decomposition, gives each new node a fixed size chosen by
 * node type, and connects new items to the original graph items found by key or element. The node
 * creators differ in two ways. Xb maps the element through x, while pE and XE pass null. pE and Xb
 * link an original node through d, and XE does not.
 */
namespace W {
    /// <summary>
    /// This is a base class which provides simple utility methods to implementors of
    /// the Ksp interface.
    /// </summary>
    public partial class Kss : Ksp {
        private static readonly KQ sizeForType4 = new KQ(40, 30);
        private static readonly KQ sizeForType3 = new KQ(40, 30);
        private static readonly KQ sizeForType2 = new KQ(40, 30);
        private static readonly sM insets = new sM(5, 5, 5, 5);
        public virtual Kz i(KsK decomposition, sH source, sH target, object element, bool forward) {
            Kz m;
            // When forward is false the endpoints are swapped before creation. The original edge
            // is then found by its element key and passed to Ksc.u together with the new edge.
            if (!forward) {
                m = decomposition.A(target, source, element);
            } else {
                m = decomposition.A(source, target, element);
            }
            Kz created = m;
            Kz original = decomposition.K(element);
            Ksc.u(original, created, decomposition);
            return created;
        }
        public virtual sH pE(KsK decomposition, KY children, object element) {
            sH node = decomposition.x(null);
            decomposition.c.c(node, g(decomposition, element, (sbyte)4));
            sH original = decomposition.F(element);
            d(original, node, decomposition, true);
            return node;
        }
        public virtual sH XE(KsK decomposition, object element) {
            sH node = decomposition.x(null);
            decomposition.c.c(node, g(decomposition, element, (sbyte)3));
            return node;
        }
        public virtual sH Xb(KsK decomposition, object element) {
            sH node = decomposition.x(element);
            decomposition.c.c(node, g(decomposition, element, (sbyte)2));
            sH original = decomposition.F(element);
            d(original, node, decomposition, true);
            return node;
        }
        public virtual Kz k(KsK decomposition, sH source, sH target, object element, object data) {
            // The original is looked up first among registered elements, then by key. One of the
            // two lookups must succeed, because its j is read next. The endpoints are swapped when
            // original.j is not target.
            Kz original = decomposition.N(element);
            Kz m;
            if (original == null) {
                original = decomposition.K(element);
            }
            if (original.j != target) {
                m = decomposition.A(target, source, element);
            } else {
                m = decomposition.A(source, target, element);
            }
            Kz created = m;
            Ksc.u(original, created, decomposition);
            return created;
        }
        /// <summary>
        /// Returns the node label size for the given node type.
        /// The size is handled by the layout algorithm.
        /// </summary>
        /// <param name="type">the type of the node</param>
        protected virtual KQ g(KsK decomposition, object element, sbyte type) {
            // Types 4, 3 and 2 each get a 40 by 30 value returned as a shared static instance, not
            // a copy. Any other type gets a new 30 by 30 instance.
            if (type == 4) {
                return sizeForType4;
            } else {
                if (type == 3) {
                    return sizeForType3;
                } else {
                    if (type == 2) {
                        return sizeForType2;
                    }
                }
            }
            return new KQ(30, 30);
        }
        internal static Hd M(Hd port, sH node, KsK decomposition) {
            // Copies y, A and Q into a new zw. When the port has an info record, the copy gets a
            // fresh OfO info built from it. The copy is then attached to node through I.
            zw copy = new zw();
            copy.y = port.y;
            copy.A = port.A;
            copy.Q = port.Q;
            Ksi info = decomposition.Eb(port);
            if (info != null) {
                decomposition.Xk((Hd)copy, (Ksi)new Ksc.OfO((Hd)copy, info));
            }
            decomposition.I(copy, node);
            return copy;
        }
    }
}

namespace k
{
    /// <summary>
    /// A data structure for representing an embedding graph.
    /// The embedding is represented by orderings of the edges around all vertices.
    /// </summary>
    internal partial class cqG
    {
        protected zaldaNia.jalsaTro.Algorithms.Graph bof;
        protected cjc bog;
        private MG edgeData;
        private readonly cHO faceSuccessor;
        public cqG(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            faceSuccessor = new cqG.FaceSuccessor(this);
            bof = graph;
            edgeData = graph.Rq();
            M = new Mc();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual zaldaNia.jalsaTro.Algorithms.Graph k()
        {
            return bof;
        }
        /// <summary>
        /// Creates the reverse edge of the given edge and pairs both edges.
        /// The new edge is marked.
        /// </summary>
        /// <param name="edge">An edge of the graph.</param>
        /// <returns>The new reverse edge.</returns>
        public virtual MU rK(MU edge)
        {
            // The reverse edge runs from the target back to the source. Marking it lets CW remove
            // exactly these added edges later.
            MU reverse = bof.t(edge.c, edge.b);
            gL(edge, reverse);
            rL(reverse).J(true);
            return reverse;
        }
        /// <summary>
        /// Registers two edges as reverse edges of each other.
        /// </summary>
        public virtual void gL(MU edge, MU reverse)
        {
            rL(edge).a(reverse);
            rL(reverse).a(edge);
        }
        /// <summary>
        /// Retrieves the reverse edge of the given edge.
        /// This runs in constant time.
        /// </summary>
        /// <param name="edge">Some edge out of the embedding.</param>
        /// <returns>The reverse edge.</returns>
        public virtual MU ro(MU edge)
        {
            return rL(edge).w();
        }
        /// <summary>
        /// Retrieves a pseudo cursor for cycling through the faces of this embedding.
        /// </summary>
        /// <returns>The new cursor.</returns>
        public virtual cjb G()
        {
            return new cHU(M);
        }
        /// <summary>
        /// Returns the outer face.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual cjc s()
        {
            return bog;
        }
        /// <summary>
        /// Sets the outer face.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void d(cjc face)
        {
            bog = face;
        }
        /// <summary>
        /// Retrieve the number of faces.
        /// </summary>
        public virtual int w()
        {
            return M.X;
        }
        /// <summary>
        /// Retrieve the face to which an edge belongs.
        /// </summary>
        public virtual cjc rE(MU edge)
        {
            return rL(edge).P();
        }
        /// <summary>
        /// Associate an edge with a face.
        /// </summary>
        public virtual void gd(MU edge, cjc face)
        {
            rL(edge).a(face);
        }
        /// <summary>
        /// Builds the embedding through cHG, and then cleans up by calling CW on that builder.
        /// </summary>
        public virtual void O()
        {
            cHG builder = new cHG(this);
            builder.D();
            builder.CW();
        }
        /// <summary>
        /// This method calculates the faces of the embedding for the graph associated with the embedding.
        /// </summary>
        public virtual void P()
        {
            a(faceSuccessor);
        }
        /// <summary>
        /// This method calculates the faces of the current embedding and stores the result in the face list.
        /// </summary>
        public virtual void a(cHO successor)
        {
            // Recomputing discards the previous face list. Every edge has its face entry
            // overwritten, and the outer face is reset to null afterwards, so callers must set it
            // again.
            M = new Mc();
            if (bof.T != 0)
            {
                // The visited array is indexed by edge index, so edge indices are assumed to be
                // dense in [0, edge count).
                bool[] visited = new bool[bof.T];
                for (Mw edges = bof.Rl(); edges.o; edges.s())
                {
                    MU edge = edges.j;
                    if (!visited[edge.X])
                    {
                        vE(edge, successor, visited);
                    }
                }
                d(null);
            }
        }
        /// <summary>
        /// Calculates the face of the given edge.
        /// </summary>
        public virtual cjc vE(MU edge, cHO successor, bool[] visited)
        {
            // Walks the face by repeatedly taking the successor until it returns to the starting
            // edge. Reaching an already visited edge other than the start means two faces share an
            // edge, so the embedding is rejected with an exception.
            cjc face = new cjc();
            MU start = edge;
            bool open = true;
            while (open)
            {
                face.Kj(edge);
                rL(edge).a(face);
                visited[edge.X] = true;
                MU next = successor.ro(edge);
                // An unvisited successor extends the current face. A visited successor is accepted
                // only when it closes the cycle at the start edge.
                if (!visited[next.X])
                {
                    edge = next;
                }
                else if ((object)next == (object)start)
                {
                    open = false;
                }
                else
                {
                    throw new System.Exception("Graph is not Planar !");
                }
            }
            M.Add(face);
            return face;
        }
        /// <summary>
        /// Creates a cursor for this embedding.
        /// </summary>
        public virtual cPz qh()
        {
            return new cHw();
        }
        /// <summary>
        /// Transfers a cursor created by qh() to the next state.
        /// </summary>
        /// <param name="cursor">The cursor to move.</param>
        public virtual void a(cPz cursor)
        {
            ((cHw)(object)cursor).D();
        }
        /// <summary>
        /// Returns the cyclic successor of the edge in the adjacency list of its source.
        /// </summary>
        /// <param name="edge">An edge of the graph.</param>
        /// <returns>The successor of the edge in the embedding of the graph.</returns>
        public virtual MU rh(MU edge)
        {
            // Cyclic order: the last out-edge of a node wraps around to the node's first out-edge,
            // and the first edge's predecessor wraps to the last one.
            MU next = edge.y;
            if (next != null)
            {
                return next;
            }
            return edge.b.N;
        }
        /// <summary>
        /// Returns the cyclic predecessor of the edge in the adjacency list of its source.
        /// </summary>
        /// <param name="edge">An edge of the graph.</param>
        /// <returns>The predecessor of the edge in the embedding of the graph.</returns>
        public virtual MU rs(MU edge)
        {
            MU previous = edge.I;
            if (previous != null)
            {
                return previous;
            }
            return edge.b.W;
        }
        /// <summary>
        /// Returns the edge that follows the given edge on its face.
        /// </summary>
        protected virtual MU rT(MU edge)
        {
            // The next face edge is the cyclic successor of the reverse edge around the node that
            // the face reaches. This requires every edge to have its reverse registered; otherwise
            // ro returns null.
            return rh(ro(edge));
        }
        /// <summary>
        /// Checks the consistency of the planar embedding represented by this structure.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool p()
        {
            TN.u((object)this, 0, (object)"Planarity Check....");
            zaldaNia.jalsaTro.Algorithms.Graph graph = this.k();
            bool[] seen = new bool[graph.T];
            for (int index = 0; index < graph.T; index++)
            {
                seen[index] = false;
            }
            //1) Every edge belongs to exactly one face.
            for (cjb faces = this.G(); faces.o; faces.s())
            {
                for (Mw edges = faces.hd().V(); edges.o; edges.s())
                {
                    MU edge = edges.j;
                    if (seen[edge.X])
                    {
                        TN.G("Edge " + edge + " is in two faces !");
                        return false;
                    }
                    seen[edge.X] = true;
                }
            }
            for (Mw edges = bof.Rl(); edges.o; edges.s())
            {
                if (!seen[edges.j.X])
                {
                    TN.G("Edge " + edges.j + " is in no face !");
                    return false;
                }
            }
            //2) Every face is a cycle.
            for (cjb faces = G(); faces.o; faces.s())
            {
                MU[] pair = new MU[2];
                for (cHy pairs = faces.hd().J(); pairs.o; pairs.s())
                {
                    pairs.oU(pair);
                    // Each consecutive pair of face edges must connect: the first edge's target is
                    // the second edge's source.
                    if ((object)pair[0].c != (object)pair[1].b)
                    {
                        TN.G("Face is not a cycle: " + faces.hd());
                        return false;
                    }
                }
            }
            //3) Every edge is associated with its face.
            for (cjb faces = G(); faces.o; faces.s())
            {
                cjc face = faces.hd();
                for (Mw edges = face.V(); edges.o; edges.s())
                {
                    if ((object)this.rE(edges.j) != (object)face)
                    {
                        TN.G("Edge " + edges.j + " belongs to wrong face!");
                        return false;
                    }
                }
            }
            //4) Consecutive face edges follow the embedding order.
            for (cjb faces = G(); faces.o; faces.s())
            {
                for (Mw edges = faces.hd().V(); edges.o; edges.s())
                {
                    MU current = edges.j;
                    // Steps the cursor forward to read the next edge and then steps back, so the
                    // outer loop still advances by one. The step forward is expected to wrap
                    // around from the last edge to the first.
                    edges.nL();
                    MU next = edges.j;
                    edges.nd();
                    MU reverse = ro(current);
                    // Consistent with rT: the edge that follows must be the cyclic successor of
                    // the reverse of the current edge.
                    if ((object)rh(reverse) != (object)next)
                    {
                        TN.G("Edge " + current + " in wrong order !");
                        return false;
                    }
                }
            }
            //5) The genus of the embedding must be zero.
            int nodeCount = graph.y;
            int edgeCount = graph.T;
            int faceCount = G().C;
            int componentCount = fP.O(graph).Length;
            int isolatedCount = 0;
            for (Mr nodes = graph.Rs(); nodes.o; nodes.s())
            {
                if (nodes.A.k == 0)
                {
                    isolatedCount++;
                }
            }
            // Euler check for a directed embedding with each undirected edge stored as two
            // opposite edges: edgeCount / 2 is the undirected edge count. Genus g satisfies V - E
            // + F = 2C - 2g, with isolated nodes removed from V because they add a component but
            // lie on no face. Example: a triangle stored as 6 edges gives V=3, E/2=3, F=2, C=1, so
            // (3 + 2 - 3 - 0 - 2) / 2 = 0.
            int genus = (edgeCount / 2 + 2 * componentCount - nodeCount - isolatedCount - faceCount) / 2;
            if (genus == 0)
            {
                return true;
            }
            TN.G("genus ==  " + genus);
            return false;
        }
        /// <summary>
        /// Removes all marked edges from the graph and releases the edge data.
        /// </summary>
        public virtual void CW()
        {
            // Only marked edges are removed, which are normally the reverse edges added by rK.
            // Afterwards the edge data map is released, so this structure must not be used after
            // this call.
            for (Mw edges = bof.Rl(); edges.o; edges.s())
            {
                MU edge = edges.j;
                if (rd(edge))
                {
                    bof.vn(edge);
                }
            }
            bof.vo(edgeData);
        }
        /// <summary>
        /// Tests whether the outer face is contained in the face list.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool j()
        {
            // Reports false both when no outer face is set and when the outer face set is not in
            // the current face list, for example after P recomputed the faces.
            if (s() != null)
            {
                cjc outer = s();
                bool outerFace = false;
                for (cjb faces = this.G(); faces.o; faces.s())
                {
                    if ((object)outer == (object)faces.hd())
                    {
                        outerFace = true;
                    }
                }
                return outerFace;
            }
            else
            {
                return false;
            }
        }
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("Facelist:\n");
            for (cjb faces = G(); faces.o; faces.s())
            {
                cjc face = faces.hd();
                sb.Append("Face :");
                if ((object)face == (object)bog)
                {
                    sb.Append("  --> Outer-Face <---");
                }
                sb.Append("\n");
                sb.Append(face);
                sb.Append("\n");
            }
            return sb.ToString();
        }
        //Markers
        /// <summary>
        /// Marks an edge of the graph.
        /// </summary>
        public virtual void rF(MU edge)
        {
            gd(edge, true);
        }
        /// <summary>
        /// Sets whether an edge is marked.
        /// </summary>
        public virtual void gd(MU edge, bool marked)
        {
            rL(edge).J(marked);
        }
        /// <summary>
        /// Checks whether an edge is marked.
        /// </summary>
        public virtual bool rd(MU edge)
        {
            return rL(edge).O();
        }
        //Debugging and Show methods.
        /// <summary>
        /// Prints the current embedding sequence of each vertex.
        /// </summary>
        public virtual void qq()
        {
            TN.G("CIRCULAR OUTEDGE ORDER");
            for (Mr nodes = bof.Rs(); nodes.o; nodes.s())
            {
                TN.G("Node: " + nodes.A);
                for (Mw edges = nodes.A.og(); edges.o; edges.s())
                {
                    TN.G("  edge: " + edges.j);
                }
            }
        }
        /// <summary>
        /// Prints the current facelist.
        /// </summary>
        public virtual void qc()
        {
            TN.G("SHOWING FACES");
            for (cjb faces = G(); faces.o; faces.s())
            {
                TN.G("Face: " + faces.hd());
            }
        }
        /// <summary>
        /// Per-edge info is created lazily on first access. Even a read therefore stores a new
        /// empty entry for an edge that had none.
        /// </summary>
        protected virtual cqG.Lhf rL(MU edge)
        {
            cqG.Lhf info = (cqG.Lhf)edgeData.k((object)edge);
            if (info == null)
            {
                info = Ch();
                edgeData.k((object)edge, (object)info);
            }
            return info;
        }
        protected virtual cqG.Lhf Ch()
        {
            return new cqG.Lhf();
        }
        public class Lhf
        {
            private MU reverse;
            private bool marked;
            private cjc face;
            internal virtual void a(MU edge)
            {
                reverse = edge;
            }
            internal virtual MU w()
            {
                return reverse;
            }
            internal virtual bool O()
            {
                return marked;
            }
            internal virtual void J(bool value)
            {
                marked = value;
            }
            internal virtual cjc P()
            {
                return face;
            }
            internal virtual void a(cjc value)
            {
                face = value;
            }
            public Lhf()
            {
            }
        }
        private sealed class FaceSuccessor : cHO
        {
            private readonly cqG owner;
            public FaceSuccessor(cqG embedding)
            {
                owner = embedding;
            }
            public MU ro(MU edge)
            {
                return owner.rT(edge);
            }
        }
    }
    internal sealed class cqE : ME
    {
        internal int Q;
        internal string t;
        internal bool u;
        internal lA bom;
        internal cqE(int index, string name, lA owner)
        {
            Q = index;
            t = name;
            bom = owner;
        }
        public void k(object host, object value)
        {
            try
            {
                // Slots grow on demand. When the slot array of the host is too short, the owner
                // enlarges it and the write is retried recursively.
                if (((lD)host).X.Length > Q)
                {
                    ((lD)host).X[Q] = value;
                }
                else
                {
                    lD data = (lD)host;
                    bom.W(data, data.X.Length, bom.M);
                    this.k(host, value);
                }
            }
            catch (System.IndexOutOfRangeException)
            {
                lD data = (lD)host;
                bom.W(data, data.X.Length, bom.M);
                this.k(host, value);
            }
        }
        public object k(object host)
        {
            try
            {
                if (((lD)host).X.Length > Q)
                {
                    return ((lD)host).X[Q];
                }
                return null;
            }
            catch (System.IndexOutOfRangeException)
            {
                // A read past the end enlarges the storage but still returns null instead of
                // retrying.
                lD data = (lD)host;
                bom.W(data, data.X.Length, bom.M);
                return null;
            }
        }
        public void l(object host, bool value)
        {
            try
            {
                if (((lD)host).X.Length > Q)
                {
                    ((lD)host).X[Q] = value;
                }
                else
                {
                    lD data = (lD)host;
                    bom.W(data, data.X.Length, bom.M);
                    l(host, value);
                }
            }
            catch (System.IndexOutOfRangeException)
            {
                lD data = (lD)host;
                bom.W(data, data.X.Length, bom.M);
                l(host, value);
            }
        }
        public bool l(object host)
        {
            try
            {
                if (((lD)host).X.Length > Q)
                {
                    object value = ((lD)host).X[Q];
                    // An empty slot reads as false, 0 or 0.0 in the typed getters.
                    if (value != null)
                    {
                        return TP.H((System.IConvertible)(System.Nullable<bool>)value);
                    }
                    return false;
                }
                return false;
            }
            catch (System.IndexOutOfRangeException)
            {
                lD data = (lD)host;
                bom.W(data, data.X.Length, bom.M);
                return l(host);
            }
        }
        public void T(object host, int value)
        {
            try
            {
                if (((lD)host).X.Length <= Q)
                {
                    lD data = (lD)host;
                    bom.W(data, data.X.Length, bom.M);
                    T(host, value);
                }
                else if (value < 0)
                {
                    // Ints whose magnitude lies within the cached ranges are stored as shared
                    // boxed instances from the tables; ints outside those ranges are boxed fresh.
                    if (value <= -B.Length)
                    {
                        ((lD)host).X[Q] = value;
                    }
                    else
                    {
                        ((lD)host).X[Q] = B[-value];
                    }
                }
                else if (value >= i.Length)
                {
                    ((lD)host).X[Q] = value;
                }
                else
                {
                    ((lD)host).X[Q] = i[value];
                }
            }
            catch (System.IndexOutOfRangeException)
            {
                lD data = (lD)host;
                bom.W(data, data.X.Length, bom.M);
                T(host, value);
            }
        }
        public int T(object host)
        {
            try
            {
                if (((lD)host).X.Length > Q)
                {
                    object value = ((lD)host).X[Q];
                    if (value != null)
                    {
                        return TP.P((System.IConvertible)value);
                    }
                    return 0;
                }
                return 0;
            }
            catch (System.IndexOutOfRangeException)
            {
                lD data = (lD)host;
                bom.W(data, data.X.Length, bom.M);
                return T(host);
            }
        }
        public void A(object host, double value)
        {
            try
            {
                if (((lD)host).X.Length > Q)
                {
                    ((lD)host).X[Q] = value;
                }
                else
                {
                    lD data = (lD)host;
                    bom.W(data, data.X.Length, bom.M);
                    A(host, value);
                }
            }
            catch (System.IndexOutOfRangeException)
            {
                lD data = (lD)host;
                bom.W(data, data.X.Length, bom.M);
                A(host, value);
            }
        }
        public double A(object host)
        {
            try
            {
                if (((lD)host).X.Length > Q)
                {
                    object value = ((lD)host).X[Q];
                    if (value != null)
                    {
                        return TP.O((System.IConvertible)value);
                    }
                    return 0.0;
                }
                return 0.0d;
            }
            catch (System.IndexOutOfRangeException)
            {
                lD data = (lD)host;
                bom.W(data, data.X.Length, bom.M);
                return A(host);
            }
        }
        public override string ToString()
        {
            return GT.j<object>(this, 570, 540) + " : " + t + " : " + Q;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public bool b()
        {
            return u;
        }
        public void D()
        {
            u = true;
        }
        internal static readonly System.Nullable<int>[] i = cqP.h;
        internal static readonly System.Nullable<int>[] B = cqP.q;
    }
    internal sealed partial class cNb
    {
        internal Mi I;
        internal cNb()
        {
            S = new My();
            W = new Mz();
        }
        internal void rT(Mi path)
        {
            I = path;
        }
        internal Mi D()
        {
            return I;
        }
        internal void rF(Mi path)
        {
            S.u((object)path);
        }
        internal void rF(MU edge)
        {
            W.u((object)edge);
        }
        ///<summary>
        /// Hides the stored edges and nodes in the graph.
        ///</summary>
        ///<param name="graph">Graph.</param>
        internal void rF(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            // Edges are hidden before nodes and restored after nodes, so no edge is ever present
            // while one of its end nodes is hidden.
            for (Mw edges = W.O(); edges.o; edges.s())
            {
                graph.nU(edges.j);
            }
            for (Mr nodes = S.D(); nodes.o; nodes.s())
            {
                graph.nU(nodes.A);
            }
        }
        ///<summary>
        /// Restores the stored nodes and edges in the graph.
        ///</summary>
        ///<param name="graph">Graph containing the elements to be restored.</param>
        internal void rT(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            for (Mr nodes = S.D(); nodes.o; nodes.s())
            {
                graph.nr(nodes.A);
            }
            for (Mw edges = W.O(); edges.o; edges.s())
            {
                graph.nr(edges.j);
            }
        }
        internal bool P()
        {
            // A simple path stores one edge more than it has interior nodes, so this tests that
            // shape: for example 2 nodes and 3 edges.
            return (S.X + 1 == W.X);
        }
        /// <summary>
        /// Assigns this separator to every stored edge with at least one flagged end node.
        /// </summary>
        internal void O(ME flags, MG separators)
        {
            for (Mw edges = W.O(); edges.o; edges.s())
            {
                MU edge = edges.j;
                if (flags.l((object)edge.b) || flags.l((object)edge.c))
                {
                    separators.k((object)edge, (object)this);
                }
            }
        }
        internal Mw i()
        {
            return W.O();
        }
    }
    /// <summary>
    /// Abstract template class for the construction and maintenance of a
    /// Red Black Tree.
    /// </summary>
    internal abstract class cNq
    {
        private System.Collections.IComparer comparer;
        protected cNN Y;
        protected int k;
        internal static char[] IE;
        /// <summary>
        /// Removes the given element from the set.
        /// </summary>
        public abstract void rL(object p0);
        public abstract void rI(object p0);
        public cNq(System.Collections.IComparer elementComparer)
        {
            comparer = elementComparer;
        }
        /// <summary>
        /// Get the root of the Tree.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual cNN e()
        {
            return Y;
        }
        /// <summary>
        /// Set the root of the Tree to null i.e. clear the tree.
        /// </summary>
        public virtual void O()
        {
            Y = null;
        }
        /// <summary>
        /// Assert if the Tree is empty.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool b()
        {
            return Y == null;
        }
        /// <summary>
        /// Get the key of of the minimum element.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual object i()
        {
            if (!b())
            {
                return P(Y).U;
            }

            return null;
        }
        /// <summary>
        /// Remove the minimum element from the set.
        /// </summary>
        public virtual object P()
        {
            if (!b())
            {
                // Reads the minimum key first, then removes it through the subclass's removal
                // method, which locates the node by key comparison.
                object minimum = P(Y).U;
                rL(minimum);
                return minimum;
            }

            return null;
        }
        /// <summary>
        /// Check if a certain element is present. I.E. return true iff an equal element (as
        /// defined by the IComparer function) is contained in the tree.
        /// </summary>
        public virtual bool rd(object key)
        {
            return !(rp(key) == null);
        }
        /// <summary>
        /// Get the number of elements in the set.
        /// </summary>
        public virtual int H()
        {
            return this.k;
        }
        /// <summary>
        /// Actual comparison function, based on the IComparer of the child class.
        /// </summary>
        protected virtual int gL(object first, object second)
        {
            return comparer.Compare(first, second);
        }
        /// <summary>
        /// Find a corresponding node to a given key in the tree.
        /// </summary>
        protected virtual cNN rp(object key)
        {
            cNN node = Y;
            while (node != null)
            {
                // The left subtree holds smaller keys and the right subtree larger keys. An equal
                // key, as decided by the comparer, ends the search. The search returns null when
                // no node matches.
                if (gL(key, node.U) < 0)
                {
                    node = node.bop;
                }
                else if (gL(key, node.U) > 0)
                {
                    node = node.r;
                }
                else
                {
                    return node;
                }
            }
            return node;
        }
        /// <summary>
        /// Switch the keys of two nodes.
        /// </summary>
        protected static void H(cNN first, cNN second)
        {
            object key = first.U;
            first.U = second.U;
            second.U = key;
        }
        //returns leftmost node of subtree
        protected virtual cNN P(cNN node)
        {
            while (node.bop != null)
            {
                node = node.bop;
            }

            return node;
        }
        //returns successor in the ordered set
        protected virtual cNN O(cNN node)
        {
            if (node.r != null)
            {
                return P(node.r);
            }

            cNN parent;
            // Climbs while the node is a right child. The first ancestor reached from a left child
            // is the in-order successor, and null means the node was the maximum.
            for (parent = node.S; parent != null; parent = parent.S)
            {
                if (!((object)node == (object)parent.r))
                {
                    break;
                }

                node = parent;
            }
            return parent;
        }
        /// <summary>
        /// Return an iterator to traverse the elements present in the Tree.
        /// </summary>
        /// <returns>The traverser.</returns>
        public virtual Mj V()
        {
            return w().i();
        }
        /// <summary>
        /// Returns a list containing all elements in the tree in order from left most element to right most.
        /// </summary>
        /// <returns>List The list.</returns>
        public virtual Mc w()
        {
            Mc list = new Mc();
            if (e() != null)
            {
                B(e(), list);
            }
            return list;
        }
        /// <summary>
        /// Auxiliary method to generate a list by inorder traversal.
        /// </summary>
        private void B(cNN node, Mc list)
        {
            // Recursive in-order traversal. Its recursion depth equals the tree height, which
            // stays logarithmic as long as the subclass keeps the tree balanced.
            if (node.f() != null)
            {
                B(node.f(), list);
            }
            list.Add(node.U);
            if (node.P() != null)
            {
                B(node.P(), list);
            }
        }
    }
    // Class with minimal amount of information for classic Red Black Tree.
    internal sealed class cNN
    {
        internal cNN S;
        internal cNN bop;
        internal cNN r;
        internal object U;
        internal sbyte M;
        public cNN(object key)
        {
            U = key;
        }
        /// <summary>
        /// Set the left successor, also adjust the parent in the child.
        /// </summary>
        internal void G(cNN child)
        {
            // Setting a child also updates that child's parent link, so the two links stay
            // consistent. The old child's parent link is left untouched.
            bop = child;
            if (child != null)
            {
                child.S = this;
            }
        }
        /// <summary>
        /// Set the right successor, also adjust the parent in the child.
        /// </summary>
        internal void i(cNN child)
        {
            r = child;
            if (child != null)
            {
                child.S = this;
            }
        }
        /// <summary>
        /// Get the left successor.
        /// </summary>
        public cNN f()
        {
            return bop;
        }
        /// <summary>
        /// Get the right successor.
        /// </summary>
        public cNN P()
        {
            return r;
        }
        public override string ToString()
        {
            return cjA.q<object>(U, 835, 877) + " / " + M;
        }
    }
}

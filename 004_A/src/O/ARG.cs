/*
 * Shortens the approximate total edge length of an orthogonal drawing by alternately re-splitting
 * the vertices of two stores. Each vertex groups ag elements and carries a position k(). ARG.TJ
 * switches between the second store (ADy.u edges) and the first store (ADy.bic edges). Each pass
 * sweeps the store's vertices by the interval between their two neighbour positions, adds q
 * entries between open vertices that are adjacent in k() order, then runs the post step that mode
 * selects. ARM links every vertex to two vertices of the other store when constructed, can build a
 * dependency graph between the stores from the faces of an AAN, and measures the length.
 */
namespace O
{
    /// <summary>
    /// This is a modification of the NodeSplitter class. 
    /// <para>
    /// After initially splitting all nodes by their edges, we try to move these parts
    /// around the node to make more straightening possible.
    /// </para>
    /// </summary>
    internal sealed partial class ARG : AAt
    {
        /// <summary>
        /// Selects the post step at the end of w: 0 runs ADx, 1 runs AAZ and 2 runs ADA; any other
        /// value runs none. The default of 1 runs AAZ.
        /// </summary>
        int mode = 1;

        public ARG() {}

        /// <summary>
        /// Returns the mode this algorithms uses to split nodes.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public int a()
        {
            return mode;
        }

        /// <summary>
        /// Sets the mode to be used when splitting nodes.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public void a(int newMode)
        {
            mode = newMode;
        }

        /// <summary>
        /// Splits the nodes alternately in both directions as long as the total
        /// edge length decreases.
        /// </summary>
        public void TJ(AAN representation, ARF firstStore, ARF secondStore)
        {
            // Constructing ARM runs L, which links each vertex of both stores to its first and
            // last neighbour in the other store; B and the entry builder used by w read those
            // links through i() and d().
            ARM arm = new ARM(firstStore, secondStore);
            arm.a(representation);
            // Starting at int.MaxValue means any first measured length below it counts as an
            // improvement, so at least a second pass follows.
            int bestLength = int.MaxValue;
            int nextPhase = 0;
            // Phase 1 splits the second store and phase 0 the first, so the second store is always
            // split first and the two then alternate.
            int phase = 1;
            int length = 0;
            bool improved = true;
            // The loop ends after the first pass whose length is not strictly below the previous
            // pass. Example: lengths 120, 110, 110 give three passes; 120 < int.MaxValue and 110 <
            // 120 continue, and the equal 110 stops.
            while (improved)
            {
                Dt.r(this, AAs.D<object, object>("New Iteration: ", phase, 111, 'Z'));
                improved = false;
                switch (phase)
                {
                    case 1:
                        nextPhase = 0;
                        // The second store is split with ADy.u, which matches the ADy.u edges that
                        // ARM.n measures through that same store.
                        this.w(representation, secondStore, ADy.u);
                        length = ARM.n(representation, firstStore, secondStore);
                        if (length < bestLength)
                        {
                            improved = true;
                        }
                        // Assigned even without improvement; since any pass without improvement
                        // ends the loop, the value that carries into the next pass is always the
                        // smallest seen so far.
                        bestLength = length;
                        break;
                    case 0:
                        nextPhase = 1;
                        // The first store is split with ADy.bic, which matches the ADy.bic edges
                        // that ARM.n measures through it.
                        this.w(representation, firstStore, ADy.bic);
                        length = ARM.n(representation, firstStore, secondStore);
                        if (length < bestLength)
                        {
                            improved = true;
                        }
                        bestLength = length;
                        break;
                }
                phase = nextPhase;
                Dt.r(this, AAs.D<object, object>("Total Edge Length: ", length, 57, '\f'));
            }
        }

        /// <summary>
        /// Splits the vertices of the given store using the mode of this instance.
        /// </summary>
        public void w(AAN representation, ARF store, ADy direction)
        {
            store.x();
            // Each vertex yields a start entry at its first neighbour's position and an end entry
            // at its last neighbour's position, sorted by mqr, so the loop below is a sweep over
            // these position intervals.
            Al entries = this.a(store.n());
            AV cursor = entries.J();
            // The tracker holds the vertices whose interval is open at the current sweep position,
            // kept in ascending k() order.
            mqC tracker = new mqC(this, store);
            while (cursor.S)
            {
                ARG.mqj entry = (ARG.mqj)cursor.m;
                int side = entry.b();
                switch (side)
                {
                    case 0:
                        // A start inserts the vertex among the open vertices and returns its left
                        // and right neighbours in k() order. Only those two are compared, so each
                        // start makes at most two q calls.
                        ARl start = entry.c();
                        ARl[] startNeighbours = tracker.A(start);
                        ARl previous = startNeighbours[0];
                        ARl found = startNeighbours[1];
                        // Pairs with equal k() and pairs that B reports as neighbours are skipped.
                        // Otherwise q is called with the lower-ordered vertex first and the value
                        // 1.
                        if (previous != null && previous.k() != start.k() && !B(representation, previous, start))
                        {
                            store.q(previous, start, 1);
                        }
                        if (found != null && start.k() != found.k() && !B(representation, start, found))
                        {
                            store.q(start, found, 1);
                        }
                        break;
                    
                    case 1:
                        // An end removes the vertex, so later starts no longer see it. Because mqr
                        // puts starts before ends at the same position, intervals that only touch
                        // at one position still meet here.
                        tracker.k(entry.c());
                        break;
                }
                cursor.R();
            }
            // The post step runs once on the whole store, after every q call of the sweep; ADA
            // gets a(true) before it receives the store.
            switch (this.mode)
            {
                case 0:
                    ADx adxBalanced = new ADx();
                    adxBalanced.j(store);
                    break;
                case 1:
                    AAZ aaz = new AAZ();
                    aaz.m(store);
                    break;
                case 2:
                    ADA adaOrthogonal = new ADA();
                    adaOrthogonal.a(true);
                    adaOrthogonal.a(store);
                    break;
            }           
        }

        /// <summary>
        /// Creates the sorted list of start and end entries for all given vertices.
        /// </summary>
        protected Al a(AV vertices)
        {
            Al ret = new Al();
            while (vertices.S)
            {
                ARl node = (ARl)vertices.m;
                // The start position is the k() of the vertex's first neighbour i() and the end
                // position the k() of its last neighbour d(). Both links must be set, as ARM's
                // constructor does, or k() is called on null.
                mqj entry1 = new mqj(this, node.i().k(), 0, node);
                mqj entry2 = new mqj(this, node.d().k(), 1, node);
                ret.Add(entry1);
                ret.Add(entry2);
                vertices.R();
            }
            // Sorting fixes the sweep order. Example: S@3 and E@5 for one vertex and S@5 for
            // another come out as S@3, S@5, E@5.
            ret.c(new mqr(this));
            return ret;
        }

        /// <summary>
        /// Return <code>true</code> if both nodes are neighbours, <code>false</code>
        /// otherwise.
        /// </summary>
        protected static bool B(AAN representation, ARl n0, ARl n1)
        {
            // Casting to object forces a reference comparison, so only the very same ag instance
            // matches. Both orientations are tried: n0 before n1, then n1 before n0.
            if ((object)n0.d() == (object)n1.i())
            {
                // When n0's last neighbour is n1's first neighbour, the pair counts as neighbours
                // only if o, called on n0's j() element with n1's e() element, returns a non-null
                // DA.
                DA edge = n0.j().o(n1.e());
                return edge != null;
            }
            if ((object)n1.d() == (object)n0.i())
            {
                DA otherEdge = n1.j().o(n0.e());
                return otherEdge != null;
            }
            return false;
        }

        /// <summary>
        /// This internal class is used to store node and side information within a list.
        /// </summary>
        internal sealed class mqj
        {
            /// <summary>
            /// The sweep coordinate, taken from a neighbour's k() and stored as a double.
            /// </summary>
            double position;
            /// <summary>
            /// 0 marks a start entry and 1 an end entry; w and the comparator test exactly these
            /// two values.
            /// </summary>
            int side;
            ARl vertex;
            readonly ARG owner;
            public mqj(ARG outer, double entryPosition, int entrySide, ARl entryVertex)
            {
                owner = outer;
                vertex = entryVertex;
                position = entryPosition;
                side = entrySide;
            }
            [global::System.Runtime.CompilerServices.SpecialName]
            public double a()
            {
                return position;
            }
            [global::System.Runtime.CompilerServices.SpecialName]
            public int b()
            {
                return side;
            }
            [global::System.Runtime.CompilerServices.SpecialName]
            public ARl c()
            {
                return vertex;
            }
            public override string ToString()
            {
                // Any side other than 0 or 1 yields null.
                switch (side)
                {
                    case 0:
                        object[] startParts = new object[4];
                        startParts[0] = "S: ";
                        startParts[1] = position;
                        startParts[2] = " ";
                        startParts[3] = vertex;
                        return Axp.Y(startParts, 578, 576);
                    case 1:
                        object[] endParts = new object[4];
                        endParts[0] = "E: ";
                        endParts[1] = position;
                        endParts[2] = " ";
                        endParts[3] = vertex;
                        return Axp.Y(endParts, 671, 669);
                }
                return null;
            }
        }

        /// <summary>
        /// Sorts the list containing nodes and sides.
        /// </summary>
        public sealed class mqr: global::System.Collections.IComparer
        {
            private readonly ARG owner;
            public int Compare(object first, object second)
            {
                mqj o1 = (mqj) first;
                mqj o2 = (mqj) second;
                // Orders by position ascending, then starts (side 0) before ends (side 1), then by
                // the vertex's k() ascending; returns 0 only when all three tie. Example: (5, end,
                // k 2) against (5, start, k 9) returns 1, so the start comes first.
                if(o1.a() < o2.a())
                {
                    return -1;
                }
                if(o1.a() > o2.a())
                {
                    return 1;
                }
                if(o1.b() == 1 && o2.b() == 0)
                {
                    return 1;
                }
                if(o1.b() == 0 && o2.b() == 1)
                {
                    return -1;
                }
                if(o1.c().k() < o2.c().k())
                {
                    return -1;
                }
                if(o1.c().k() > o2.c().k())
                {
                    return 1;
                }
                return 0;
            }
            internal mqr(ARG outer)
            {
                this.owner = outer;
            }
        }

        /// <summary>
        /// This class is used as a helper class to keep track of each vertex being
        /// currently processed within the node splitting algorithm. It is also used
        /// to find the neighbours of a vertex.
        /// </summary>
        internal sealed partial class mqC
        {
            internal ARF I;
            readonly ARG owner;
            internal mqC(ARG outer, ARF store)
            {
                this.owner = outer;
                this.O = new Al();
                this.I = store;
            }
            public ARl[] A(ARl vertex)
            {
                // Walks from the head Y to the first cell whose vertex has k() at or above the new
                // vertex's k(), with previousCell trailing one step behind.
                AG cell = this.O.Y;
                AG previousCell = null;
                while(cell != null)
                {
                    ARl entry = (ARl) this.O.A(cell);
                    if(entry.k() >= vertex.k())
                    {
                        break;
                    }
                    previousCell = cell;
                    cell = this.O.O(cell);
                }
                ARl[] neighbours = new ARl[2];
                neighbours[0] = null;
                neighbours[1] = null;
                // The vertex goes in at cell, between previousCell and cell, which keeps the list
                // ascending in k(). On equal k() the new vertex lands before the existing one,
                // which becomes its right neighbour and is then skipped by w's equal-position
                // test.
                this.O.O((object)vertex, cell);
                // At either end of the list a slot stays null. For the first vertex inserted into
                // an empty list both slots are null, and w adds nothing.
                if(previousCell != null)
                {
                    neighbours[0] = (ARl)this.O.A(previousCell);
                }
                if(cell != null)
                {
                    neighbours[1] = (ARl)this.O.A(cell);
                }
                return neighbours;
            }
            public void k(ARl vertex)
            {
                this.O.Remove((object)vertex);
            }
        }
    }

    /// <summary>
    /// This class is used to represent vertices within the dependency graph.
    /// </summary>
    internal sealed partial class ARl
    {
        /// <summary>
        /// Set by the constructor and returned by f().
        /// </summary>
        ag origin;
        /// <summary>
        /// The dependency-graph node assigned by ARM.H; ARM uses it to add edges and to map back to
        /// this vertex.
        /// </summary>
        ag helperNode;
        /// <summary>
        /// The number returned by A(). ARM.s uses it to index arrays sized by the store's f(), so
        /// it has to lie in 0 to f()-1 for its store.
        /// </summary>
        int index;
        /// <summary>
        /// b() tests for 1 and n() tests for 0.
        /// </summary>
        short direction;
        /// <summary>
        /// The first and last neighbour, both vertices of the other store, are set together through
        /// r by ARM.v.
        /// </summary>
        ARl firstNeighbour;
        ARl lastNeighbour;
        int sourcePosition;
        int targetPosition;
        /// <summary>
        /// Read through k() by the sweep entries, the comparators and ARM.n's length sum.
        /// </summary>
        int position;
        public ARl(ag o, int p, short s)
        {
            this.origin = o;
            this.index = p;
            this.direction = s;
            // bkx is the list of ag elements this vertex groups. e() and j() read its F and n
            // members, and ARM.v reads its first two entries.
            this.bkx = new Al();
        }

        /// <summary>
        /// Adds the given {@link ag} object to the ones represented by this vertex.
        /// </summary>
        public void b(ag o)
        {
            this.bkx.Add(o);
        }

        /// <summary>
        /// Return the node of the dependency graph that belongs to this vertex.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public ag l()
        {
            return this.helperNode;
        }

        /// <summary>
        /// Set the node of the dependency graph that belongs to this vertex.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public void a(ag o)
        {
            this.helperNode = o;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public ag f()
        {
            return this.origin;
        }

        /// <summary>
        /// Return the number of this vertex.
        /// </summary>
        public int A()
        {
            return this.index;
        }
        [global::System.Runtime.CompilerServices.SpecialName]
        public short g()
        {
            return this.direction;
        }
        
        [global::System.Runtime.CompilerServices.SpecialName]
        public bool b()
        {
            return this.direction == 1;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public bool n()
        {
            return this.direction == 0;
        }
 
        public void r(ARl o, ARl p)
        {
            this.firstNeighbour = o;
            this.lastNeighbour = p;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public ARl i()
        {
            return this.firstNeighbour;
        }
        
        [global::System.Runtime.CompilerServices.SpecialName]
        public ARl d()
        {
            return this.lastNeighbour;
        }
        
        [global::System.Runtime.CompilerServices.SpecialName]
        public ag e()
        {
            return (ag)this.bkx.F;
        }
        
        [global::System.Runtime.CompilerServices.SpecialName]
        public ag j()
        {
            return (ag)this.bkx.n;
        }

        /// <summary>
        /// Return the {@link Al} containing the elements represented by this vertex.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public Al m()
        {
            return this.bkx;
        }
        
        /// <summary>
        /// Returns the position value of this vertex.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public int k()
        {
            return this.position;
        }

        /// <summary>
        /// Sets the position value of this vertex.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public void c(int o)
        {
            this.position = o;
        }
        public override string ToString()
        {
            // The separator starts empty and becomes "-" after the first element, so the elements
            // are joined with no leading dash; three elements print as a-b-c.
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            string importantInformation = string.Empty;
            Ay edgeEnumerator = this.bkx.E();
            while (edgeEnumerator.V)
            {
                AQF.E<string, System.Text.StringBuilder>(stringBuilder, importantInformation, 459, 478);
                AyA.O<object, System.Text.StringBuilder>(stringBuilder, edgeEnumerator.M(), 334, 364);
                importantInformation = "-";
            }
            return stringBuilder.ToString();
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public int a()
        {
            return this.sourcePosition;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public void a(int o)
        {
            this.sourcePosition = o;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public int h()
        {
            return this.targetPosition;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public void b(int o)
        {
            this.targetPosition = o;
        }
    }

    /// <summary>
    /// A simple class to represent the dependency matrix of a planar embedded dependency graph.
    /// </summary>
    internal sealed class ARh
    {
        int[][] matrix;
        public ARh(int a)
        {
            // Square matrix, a by a.
            this.matrix = (int[][]) AR.v(typeof(int), a, a);
        }
        public ARh(int a, int b)
        {
            // a rows by b columns. ARM.s passes the first store's size for the rows and the second
            // store's size for the columns.
            this.matrix = (int[][]) AR.v(typeof(int), a, b);
        }
        public void d(int a, int b, int c)
        {
            this.matrix[a][b] = c;
        }
        public int II(int a, int b)
        {
            return this.matrix[a][b];
        }
        public int II(ARl a, ARl b)
        {
            // Looks up the entry by the vertices' A() numbers, with the row from a and the column
            // from b.
            return this.II(a.A(), b.A());
        }
    }

    /// <summary>
    /// Pairs two vertices with a double weight; b(), c() and a() return the three stored values.
    /// </summary>
    internal sealed class ARo
    {
        protected internal ARl e;
        protected internal ARl O;
        protected double weight;
        public ARo(ARl first, ARl second, double value)
        {
            this.e = first;
            this.O = second;
            this.weight = value;
        }
        [global::System.Runtime.CompilerServices.SpecialName]
        public ARl b()
        {
            return this.e;
        }
        [global::System.Runtime.CompilerServices.SpecialName]
        public ARl c()
        {
            return this.O;
        }
        [global::System.Runtime.CompilerServices.SpecialName]
        public double a()
        {
            return this.weight;
        }
    }

    /// <summary>
    /// This class is used to handle the dependency graph. 
    /// <para>
    /// This includes ways to
    /// create it from the information present in the statespace, methods to split
    /// single nodes, i.e. separate the edges incident to the same node port into several
    /// node ports around the node.
    /// </para>
    /// </summary>
    internal sealed class ARM
    {
        /// <summary>
        /// Must be set through a(AAN) before m(), because s reads its faces and its graph.
        /// </summary>
        protected AAN stateSpace;
        protected ARF firstStore;
        protected ARF secondStore;
        /// <summary>
        /// One node per vertex of both stores, with edges from first-store vertices to second-store
        /// vertices.
        /// </summary>
        protected zaldaNia.jalsaTro.Algorithms.Graph dependencyGraph;
        /// <summary>
        /// Maps helper nodes back to vertices. It is created from the graph in m, so it is replaced
        /// together with the graph.
        /// </summary>
        protected Ds vertexMap;
        public ARM(ARF b, ARF d)
        {
            this.firstStore = b;
            this.secondStore = d;
            // L runs here, so the neighbour links exist even when m is never called, as in ARG.TJ.
            this.L();
        }

        /// <summary>
        /// Sets the underlying orthogonal representation to <code>statespace</code>.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public void a(AAN statespace)
        {
            this.stateSpace = statespace;
        }

        /// <summary>
        /// Returns all dependencies of the dependency graph as pairs of vertices.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public Al c()
        {
            Al dependencies = new Al();
            // Each edge gives a two-element array with the source vertex first and the target
            // second; after s it lists only the dependencies that remain.
            DF iter = this.dependencyGraph.pp();
            while (iter.S)
            {
                DA edge = iter.g;
                ARl[] asArray = new ARl[2];
                asArray[0] = this.a(edge.M);
                asArray[1] = this.a(edge.d);
                dependencies.Add(asArray);
                iter.R();
            }
            return dependencies;
        }

        /// <summary>
        /// Creates the dependency graph for both stores.
        /// </summary>
        public void m()
        {
            // A fresh graph and map replace any earlier ones, so every helper node is created
            // again below.
            this.dependencyGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
            this.vertexMap = this.dependencyGraph.pk();
            // Both H calls must come before s, because s adds edges between the helper nodes that
            // l() returns.
            this.H(this.firstStore);
            this.H(this.secondStore);
            Dt.V(this, 3, "-->> All Pair longest path");
            // The stores' A() runs after the helper nodes exist and before s, which queries the
            // stores through Ih.
            this.firstStore.A();
            this.secondStore.A();
            Dt.V(this, 3, "-->> Init Dependency Graph");
            this.s();
            Dt.V(this, 5, this.e());
        }

        /// <summary>
        /// Returns the vertex that belongs to the given node of the dependency graph.
        /// </summary>
        protected ARl a(ag n)
        {
            // Inverts the mapping that H records.
            return (ARl)this.vertexMap.p(n);
        }

        /// <summary>
        /// Return <code>true</code> if the dependency data structure indicates a
        /// dependency between the two given vertices, return
        /// <code>false</code> otherwise.
        /// </summary>
        protected bool f(ARl n0, ARl n1)
        {    
            // Any one of four checks suffices: Ih holds in the first store for (n0, n1.i()) or
            // (n1.d(), n0), or in the second store for (n1, n0.i()) or (n0.d(), n1).
            if(this.firstStore.Ih(n0, n1.i()))
            {
                return true;
            }
            if(this.firstStore.Ih(n1.d(), n0)) 
            {
                return true;
            }
            if(this.secondStore.Ih(n1, n0.i()))
            {
                return true;
            }
            return this.secondStore.Ih(n0.d(), n1);
        }

        /// <summary>
        /// Returns a {@link DZ} object containing all possibilities to separate
        /// the two given vertices.
        /// </summary>
        public DZ n(ARl n0, ARl n1)
        {
            // Each test adds the separation whose reversed Ih relation is absent, giving 0 to 4
            // candidates. For example, if Ih(n1.i(), n0) is false in the first store, (n0, n1.i())
            // in that store becomes a candidate.
            yx separationPossibilities = new yx(4);
            if(!firstStore.Ih(n1.i(), n0))
            {
                separationPossibilities.Add(new ARs(n0, n1.i(), firstStore));
            }
            if(!firstStore.Ih(n0, n1.d()))
            {
                separationPossibilities.Add(new ARs(n1.d(), n0, firstStore));
            }
            if(!secondStore.Ih(n0.i(), n1))
            {
                separationPossibilities.Add(new ARs(n1, n0.i(), secondStore));
            }
            if(!secondStore.Ih(n1, n0.d()))
            {
                separationPossibilities.Add(new ARs(n0.d(), n1, secondStore));
            }
            return separationPossibilities;
        }

        /// <summary>
        /// Return <code>true</code> if a reduced ordering around this node was
        /// performed, <code>false</code> otherwise.
        /// </summary>
        protected bool g(ARl n0, ARl n1)
        {
            DZ separationPossibilities = this.n(n0, n1);
            // Exactly one candidate is applied at once through ARs.w and returns true. None writes
            // an error line naming both vertices, and two or more leave the pair for later; both
            // of those return false.
            switch(separationPossibilities.S)
            {
                case 1:
                    ARs separationPossibility = (ARs)separationPossibilities.W(0);
                    separationPossibility.w();
                    return true;
                case 0:
                    System.IO.TextWriter textWriter = AWW.r(0, 27);
                    object[] a = new object[4];
                    a[0] = "ERROR: No Possibilities to separate Segments: ";
                    a[1] = n0;
                    a[2] = " ";
                    a[3] = n1;
                    textWriter.WriteLine(Axp.Y(a, 710, 708));
                    break;
            }
            return false;
        }

        /// <summary>
        /// Fills the dependency graph, removes the dependencies that are already
        /// fulfilled and then applies all separations that are the only possibility.
        /// </summary>
        void s()
        {
            Ay bendsIterator, edgesIterator;
            // Rows are first-store vertex numbers and columns second-store ones; an entry of 1
            // marks a pair met on a common face.
            ARh mDependencies = new ARh(this.firstStore.f(), this.secondStore.f());
            Dt.V(this, 3, "Init Dependency Matrix");

            Al newOrder1 = new Al();
            Al newOrder2 = new Al();
            // Indexed by A(), these arrays keep each vertex once per face and are reset at the
            // start of every face.
            bool[] visitedY = new bool[this.secondStore.f()];
            bool[] visitedX = new bool[this.firstStore.f()];
            ADG faces = this.stateSpace.B();
            while (faces.S)
            {
                ADl face = faces.f5();
                newOrder1.Clear();
                newOrder2.Clear();
                int index = 0;
                while (index < visitedY.Length)
                {
                    visitedY[index] = false;
                    ++index;
                }
                index = 0;
                while (index < visitedX.Length)
                {
                    visitedX[index] = false;
                    ++index;
                }
                DF edgesAround = face.A();
                while (edgesAround.S)
                {
                    ag source = edgesAround.g.M;
                    ARl nodeY = this.secondStore.Ry(source);
                    if (!visitedY[nodeY.A()])
                    {
                        newOrder2.Add(nodeY);
                        visitedY[nodeY.A()] = true;
                    }
                    ARl nodeX = this.firstStore.Ry(source);
                    if (!visitedX[nodeX.A()])
                    {
                        newOrder1.Add(nodeX);
                        visitedX[nodeX.A()] = true;
                    }
                    edgesAround.R();
                }
                bendsIterator = newOrder1.E();
                while (bendsIterator.V)
                {
                    ARl nodeX = (ARl)bendsIterator.M();
                    edgesIterator = newOrder2.E();
                    while (edgesIterator.V)
                    {
                        ARl nodeY = (ARl)edgesIterator.M();
                        mDependencies.d(nodeX.A(), nodeY.A(), 1);
                    }
                }
                faces.R();
            }
            // Pairs whose two vertices share a node of the graph are reset to 0 after all faces,
            // so they never become dependencies even when they share a face. In the example, a
            // node held by X1 and Y1 leaves three pairs.
            Do nodes = this.stateSpace.p().po();
            while (nodes.S)
            {
                ag node = nodes.C;
                mDependencies.d(this.firstStore.Ry(node).A(), this.secondStore.Ry(node).A(), 0);
                nodes.R();
            }
            // Removes every existing edge of the dependency graph, so the edges added next come
            // only from the matrix built here.
            DF corners = this.dependencyGraph.pp();
            corners.S();
            while (corners.S)
            {
                DA corner = corners.g;
                this.dependencyGraph.v(corner);
                corners.u();
            }
            // Adds one edge per matrix entry of 1, from the first-store vertex's helper node to
            // the second-store vertex's helper node.
            bendsIterator = this.firstStore.o();
            while (bendsIterator.V)
            {
                ARl nodeX = (ARl)bendsIterator.M();
                edgesIterator = this.secondStore.o();
                while (edgesIterator.V)
                {
                    ARl nodeY = (ARl)edgesIterator.M();
                    if (mDependencies.II(nodeX.A(), nodeY.A()) == 1)
                    {
                        this.dependencyGraph.P(nodeX.l(), nodeY.l());
                    }
                }
            }
            // Drops the dependencies that f shows the stores already satisfy.
            DF edgesIteratorX = this.dependencyGraph.pp();
            while (edgesIteratorX.S)
            {
                DA edgeX = edgesIteratorX.g;
                ARl nodeX = this.a(edgeX.M);
                ARl nodeY = this.a(edgeX.d);
                if (this.f(nodeX, nodeY))
                {
                    this.dependencyGraph.v(edgeX);
                }
                edgesIteratorX.R();
            }
            Dt.V(this, 3, "Check for simple Extensions");
            // A separation applied through g changes the stores and can leave other pairs with a
            // single candidate, so passes repeat until one applies nothing. Each applied pair's
            // edge is removed, so the edge count bounds the number of passes.
            bool repeat2 = true;
            while (repeat2)
            {
                repeat2 = false;
                DF edgesIterator2 = this.dependencyGraph.pp();
                while (edgesIterator2.S)
                {
                    DA edgeX = edgesIterator2.g;
                    ARl nodeX = this.a(edgeX.M);
                    ARl nodeY = this.a(edgeX.d);
                    if (this.g(nodeX, nodeY))
                    {
                        repeat2 = true;
                        this.dependencyGraph.v(edgeX);
                    }
                    edgesIterator2.R();
                }
            }
        }

        /// <summary>
        /// Adds a new node to the dependency graph for each vertex of the given store.
        /// </summary>
        void H(ARF b)
        {
            Ay bendsIterator = b.o();
            while (bendsIterator.V)
            {
                ARl nodeX = (ARl)bendsIterator.M();
                // Each vertex gets its own new node, stored on the vertex and mapped back, so l()
                // and a(ag) invert each other.
                ag helperNode = this.dependencyGraph.B();
                nodeX.a(helperNode);
                this.vertexMap.u(helperNode, nodeX);
            }
        }

        /// <summary>
        /// Returns a textual listing of all dependencies.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public string e()
        {
            System.Text.StringBuilder dependencyText = new System.Text.StringBuilder();
            // A header comes first, then one "x -> y" line per dependency in the order c returns
            // them.
            AQF.E<string, System.Text.StringBuilder>(dependencyText, "Dependencies: ", 253, 232);
            AV dependencyEnumerator = this.c().J();
            while (dependencyEnumerator.S)
            {
                ARl[] entries = (ARl[])dependencyEnumerator.m;
                global::System.Text.StringBuilder stringBuilder = dependencyText;
                object[] entry = new object[4];
                entry[0] = entries[0];
                entry[1] = " -> ";
                entry[2] = entries[1];
                entry[3] = "\n";
                AQF.E<string, System.Text.StringBuilder>(stringBuilder, Axp.Y(entry, 99, 97), 516, 529);
                dependencyEnumerator.R();
            }
            return dependencyText.ToString();
        }

        void L()
        {
            // The links run both ways: first-store vertices get second-store neighbours, and
            // second-store vertices get first-store neighbours.
            this.v(this.firstStore, this.secondStore);
            this.v(this.secondStore, this.firstStore);
        }

        void v(ARF b, ARF d)
        {
            Ay bendsIterator = b.o();
            while (bendsIterator.V)
            {
                ARl nodeX = (ARl)bendsIterator.M();
                AV nodeEdges = nodeX.m().J();
                // The vertex's element is read before and after S() on its cursor, and Ry of the
                // other store maps those two elements to the vertex's first and last neighbour.
                ag n0 = (ag)nodeEdges.m;
                nodeEdges.S();
                ag n1 = (ag)nodeEdges.m;
                nodeX.r(d.Ry(n0), d.Ry(n1));
            }
        }

        /// <summary>
        /// Returns the approximated total length of the edges in the current split state.
        /// </summary>
        public static int n(AAN b, ARF d, ARF h)
        {
            // The sum is signed: each qualifying edge adds its target's position minus its
            // source's position, so a source at 2 and a target at 7 add 5.
            int totalLength = 0;
            DF bendsIterator = b.p().pp();
            while (bendsIterator.S)
            {
                DA edge = bendsIterator.g;
                // ADy.bic edges are measured through the first store d and ADy.u edges through the
                // second store h; an edge that passes both P tests counts in both.
                if (b.pc(edge).P(ADy.bic))
                {
                    ARl nodeX = d.Ry(edge.M);
                    ARl nodeY = d.Ry(edge.d);
                    totalLength = totalLength + nodeY.k() - nodeX.k();
                }

                if (b.pc(edge).P(ADy.u))
                {
                    ARl nodeX = h.Ry(edge.M);
                    ARl nodeY = h.Ry(edge.d);
                    totalLength = totalLength + nodeY.k() - nodeX.k();
                }
                bendsIterator.R();
            }
            return totalLength;
        }
    }

    /// <summary>
    /// This is an internal class to save the separation possibilities between two nodes.
    /// </summary>
    internal sealed class ARs
    {
        ARl first;
        ARl second;
        ARF store;
        public ARs(ARl a, ARl e, ARF f)
        {
            this.first = a;
            this.second = e;
            this.store = f;
        }

        public void w()
        {
            // Calls P on the stored store with first and then second; ARM.g does this for a pair's
            // sole candidate.
            this.store.P(this.first, this.second);
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public bool d()
        {
            // True when the first vertex's direction is 1.
            return this.first.b();
        }

        /// <summary>
        /// Return the first node of the two given nodes.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public ARl b()
        {
            return this.first;
        }

        /// <summary>
        /// Return the second node of the two given nodes.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public ARl c()
        {
            return this.second;
        }
        public override string ToString()
        {
            return Ru.S<object, object, object>(this.first, " -> ", this.second, 959, 1022);
        }
    }

    internal sealed partial class ARu
    {
        public ARu()
        {
            // Vertices are kept in the order x adds them.
            this.e = new Al();
        }
        public ARu(ARl b) : this()
        {
            this.x(b);
        }

        /// <summary>
        /// Adds a vertex to this face.
        /// </summary>
        public void x(ARl b)
        {
            this.e.Add(b);
        }

        /// <summary>
        /// Returns an {@link AV} object which can be iterated through.
        /// </summary>
        public AV H()
        {
            return this.e.J();
        }

        /// <summary>
        /// Returns the first vertex of this face.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public ARl a()
        {
            // Returns the element at a fresh cursor's position, which is the first vertex added.
            AV enumer = this.H();
            ARl smallestCell = (ARl)enumer.m;
            return smallestCell;
        }

        public static void A(ARF b, ARu c, ARu d, int f)
        {
            // Calls q on b for every pairing of a vertex of c with a vertex of d, always with the
            // same value f. With c's loop outermost, 2 and 3 vertices give 6 calls.
            AV firstBends = c.H();
            while (firstBends.S)
            {
                AV secondBends = d.H();
                while (secondBends.S)
                {
                    ARl bendA = (ARl)firstBends.m;
                    ARl bendB = (ARl)secondBends.m;
                    b.q(bendA, bendB, f);
                    secondBends.R();
                }
                firstBends.R();
            }
        }
        public override string ToString()
        {
            System.Text.StringBuilder buf = new System.Text.StringBuilder();
            AV enumer = this.H();
            while (enumer.S)
            {
                ARl cell = (ARl)enumer.m;
                // Each vertex's text is followed by two spaces.
                AQF.E<string, System.Text.StringBuilder>(buf, EF.ro.h<string, string>(Ru.r<object>(cell, 847, 782), "  ", 627, 591), 831, 810);
                enumer.R();
            }
            return buf.ToString();
        }
    }

    /// <summary>
    /// Holds two faces together with a type, a direction, an amount and two flags. After
    /// construction only the type and the two flags can change.
    /// </summary>
    internal sealed class ARV
    {
        ARu first;
        ARu second;
        int type;
        ADy direction;
        int amount;
        bool firstFlag;
        bool secondFlag;
        public ARV(ARu h, ARu i, int j, ADy k, int l)
        {
            this.first = h;
            this.second = i;
            this.type = j;
            this.direction = k;
            this.amount = l;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public int e()
        {
            return this.type;
        }
        [global::System.Runtime.CompilerServices.SpecialName]
        public void a(int h)
        {
            this.type = h;
        }
        [global::System.Runtime.CompilerServices.SpecialName]
        public int c()
        {
            return this.amount;
        }
        [global::System.Runtime.CompilerServices.SpecialName]
        public ADy d()
        {
            return this.direction;
        }
        [global::System.Runtime.CompilerServices.SpecialName]
        public ARu g()
        {
            return this.first;
        }
        [global::System.Runtime.CompilerServices.SpecialName]
        public ARu b()
        {
            return this.second;
        }
        [global::System.Runtime.CompilerServices.SpecialName]
        public bool f()
        {
            return this.firstFlag;
        }
        [global::System.Runtime.CompilerServices.SpecialName]
        public void a(bool h)
        {
            this.firstFlag = h;
        }
        [global::System.Runtime.CompilerServices.SpecialName]
        public bool a()
        {
            return this.secondFlag;
        }
        [global::System.Runtime.CompilerServices.SpecialName]
        public void b(bool h)
        {
            this.secondFlag = h;
        }
        public override string ToString()
        {
            string importantInformation;
            // A type of 1 prints "KONKAVE"; any other value prints "KONVEX".
            if (this.type == 1)
            {
                importantInformation = "KONKAVE";
            }
            else
            {
                importantInformation = "KONVEX";
            }
            string typeName = importantInformation;
            object[] parts = new object[4];
            parts[0] = "type=";
            parts[1] = typeName;
            parts[2] = " dir=";
            parts[3] = this.direction;
            return Axp.Y(parts, 404, 406);
        }
    }

    /// <summary>
    /// Holds one constant string in u.
    /// </summary>
    internal static class ARE
    {
        public static readonly string u = "y.layout.orthogonal.general.NodeSplitter.NODE_FACES";
    }
}

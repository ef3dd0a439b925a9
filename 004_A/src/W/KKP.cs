/*
 * Replaces qualifying edges of a graph with two-part paths through new dummy nodes, where each
 * dummy sits in a new cell under iv() of the end cell that KYM.q returns for the edge's two end
 * cells. The cells structure, the splitPaths table and the graph are shared: SplitEdges fills
 * splitPaths, and J later looks up each current edge in it. Spacing records in an edge spacing map
 * move from each replaced edge onto its parts. A per-edge spacing lookup keyed by Kpz.Q falls back
 * to one shared default. Other members hold options such as grid size, level and three flags, plus
 * console dumps of nodes and faces.
 */
namespace W
{
    using System;
    using System.IO;

    internal sealed partial class KKp : rY
    {
        /// <summary>
        /// Maps graph nodes to cells; it is null from construction until a(KYK) sets it, and
        /// SplitEdges reads it for every edge that is not a self-loop, so it has to be set first.
        /// </summary>
        private KYK cells;
        /// <summary>
        /// Keyed by each edge SplitEdges replaces, holding the two-part path that replaced it; J
        /// reads entries back with ru.
        /// </summary>
        private KYp splitPaths;
        private sv graph;
        private int gridSize;
        /// <summary>
        /// Returned by GetSpacing when the graph has no Kpz.Q map or that map has no entry for the
        /// edge; it starts as a new Kpa, so O, C and S are all 15.0.
        /// </summary>
        private Kpa defaultSpacing;
        private int level;
        private bool firstOption;
        private bool secondOption;
        private bool thirdOption;

        /// <summary>
        /// Defaults are level 1, all three options on, grid size 25 set through b(25), and cells
        /// left null.
        /// </summary>
        public KKp()
        {
            this.level = 1;
            this.firstOption = true;
            this.secondOption = true;
            this.thirdOption = true;
            this.cells = (KYK) null;
            this.n = false;
            this.s = false;
            this.d = (Hp) new KYi();
            this.I = true;
            this.defaultSpacing = new Kpa();
            this.b(25);
        }

        public bool e()
        {
            return this.thirdOption;
        }

        public void c(bool h)
        {
            this.thirdOption = h;
        }

        public void a(KYK h)
        {
            this.cells = h;
        }

        public Kpa a()
        {
            return this.defaultSpacing;
        }

        public void a(Kpa h)
        {
            this.defaultSpacing = h;
        }

        public int b()
        {
            return this.gridSize;
        }

        public void b(int h)
        {
            this.gridSize = h;
        }

        public int f()
        {
            return this.level;
        }

        public void a(int h)
        {
            this.level = h;
        }

        public bool c()
        {
            return this.firstOption;
        }

        public void a(bool h)
        {
            this.firstOption = h;
        }

        public bool g()
        {
            return this.secondOption;
        }

        public void b(bool h)
        {
            this.secondOption = h;
        }

        /// <summary>
        /// Accepts every graph; no precondition is checked here.
        /// </summary>
        public override bool Yb(sv h)
        {
            return true;
        }

        /// <summary>
        /// Copies the array into a su presized to its length, keeping element order; an empty array
        /// gives an empty list.
        /// </summary>
        private static su ToList(object[] h)
        {
            su list = new su(h.Length);
            int index = 0;
            while (index < h.Length)
            {
                list.Add(h[index]);
                ++index;
            }
            return list;
        }

        /// <summary>
        /// Walks the current edges forward, and for each edge that has an entry in splitPaths it
        /// passes path.u().j to the Graph's q method; the cursor advances after the lookup, so each
        /// edge is checked once.
        /// </summary>
        internal void J()
        {
            sK edges = this.graph.A();
            while (edges.W)
            {
                Kz edge = edges.D;
                se path = this.splitPaths.ru(edge);
                if (path != null)
                {
                    ((zaldaNia.jalsaTro.Algorithms.Graph) this.graph).q(path.u().j);
                }
                edges.V();
            }
        }

        /// <summary>
        /// Self-loops are skipped, and so are edges whose end cells give a KYM.q result that is
        /// neither end's own cell. For the rest, the parts run F to dummy and dummy to j. Both u
        /// and AssignSpacing receive the original edge with its path, the path is stored in
        /// splitPaths, and only then is the original removed with Z.
        /// </summary>
        private void SplitEdges(sp edgeMap, sp spacingMap)
        {
            sK edges = this.graph.A();
            // The cursor is moved to the last edge and walks backwards, so parts added during the
            // walk are not visited.
            edges.T();
            while (edges.W)
            {
                Kz edge = edges.D;
                if ((object) edge.F != (object) edge.j)
                {
                    Kwz sourceCell = this.cells.a(edge.F);
                    Kwz targetCell = this.cells.a(edge.j);
                    Kwz commonCell = (Kwz) KYM.q(sourceCell, targetCell);
                    // The two branches are identical except for which end cell supplies the child
                    // cell through iv().
                    if ((object) commonCell == (object) sourceCell)
                    {
                        Kwz childCell = (Kwz) sourceCell.iv();
                        sH dummy = this.graph.q();
                        // Each dummy node starts at coordinates (0, 0).
                        this.graph.A(dummy, 0.0, 0.0);
                        Kwz dummyCell = this.cells.jj(childCell, dummy);
                        childCell.a((KYH) dummyCell);
                        Kz firstPart = this.graph.c(edge.F, dummy);
                        Kz secondPart = this.graph.c(dummy, edge.j);
                        se path = new se();
                        path.h((object) firstPart);
                        path.h((object) secondPart);
                        this.u(edge, path, edgeMap, false);
                        this.AssignSpacing(edge, path, spacingMap);
                        // Keyed by the original edge, which Z removes from the graph on the next
                        // line, so after this call the original is reachable only through this
                        // table.
                        this.splitPaths.jn(edge, path);
                        this.graph.Z(edge);
                    }
                    else if ((object) commonCell == (object) targetCell)
                    {
                        Kwz childCell = (Kwz) targetCell.iv();
                        sH dummy = this.graph.q();
                        this.graph.A(dummy, 0.0, 0.0);
                        Kwz dummyCell = this.cells.jj(childCell, dummy);
                        childCell.a((KYH) dummyCell);
                        Kz firstPart = this.graph.c(edge.F, dummy);
                        Kz secondPart = this.graph.c(dummy, edge.j);
                        se path = new se();
                        path.h((object) firstPart);
                        path.h((object) secondPart);
                        this.u(edge, path, edgeMap, false);
                        this.AssignSpacing(edge, path, spacingMap);
                        this.splitPaths.jn(edge, path);
                        this.graph.Z(edge);
                    }
                }
                edges.i();
            }
        }

        /// <summary>
        /// A missing Kpz.Q map and a null entry both return the defaultSpacing instance itself
        /// rather than a copy, so a caller that changes the result changes the default for all
        /// edges.
        /// </summary>
        private Kpa GetSpacing(Kz h)
        {
            Kg kg = this.graph.Hj(Kpz.Q);
            if (kg != null)
            {
                Kpa kpa = (Kpa) kg.D(h);
                if (kpa != null)
                    return kpa;
            }
            return this.defaultSpacing;
        }

        /// <summary>
        /// Does nothing when the original edge has no spacing entry. A segment without its own
        /// entry gets a copy of the original, with O zeroed after the first segment and C zeroed
        /// before index path.W - 1, so end spacings stay at the path ends. A segment that already
        /// has an entry keeps it, but its S, and at the ends its O or C, is combined with the
        /// original's value through Qf.aI.m.
        /// </summary>
        private void AssignSpacing(Kz edge, se path, sp spacingMap)
        {
            Kpa original = (Kpa) spacingMap.D(edge);
            if (original != null)
            {
                int index = 0;
                for (sK segments = path.d(); segments.W; ++index)
                {
                    Kz segment = segments.D;
                    Kpa segmentSpacing = (Kpa) spacingMap.D(segment);
                    if (segmentSpacing == null)
                    {
                        // B() returns a new Kpa, so zeroing O or C below never changes the
                        // original edge's record.
                        segmentSpacing = original.B();
                        // Example: a two-segment path with path.W of 2 and an original of O 15, C
                        // 15, S 15 gives the first segment O 15, C 0, S 15 and the second O 0, C
                        // 15, S 15.
                        if (index > 0)
                            segmentSpacing.O = 0.0;
                        if (index < path.W - 1)
                            segmentSpacing.C = 0.0;
                        spacingMap.V(segment, segmentSpacing);
                    }
                    else
                    {
                        double maxS = Qf.aI.m(segmentSpacing.S, original.S, '\u01E2', 396);
                        segmentSpacing.S = maxS;
                        if (index == 0)
                        {
                            double maxO = Qf.aI.m(segmentSpacing.O, original.O, '\u0314', 890);
                            segmentSpacing.O = maxO;
                        }
                        if (index == path.W - 1)
                        {
                            double maxC = Qf.aI.m(segmentSpacing.C, original.C, '\u01B6', 472);
                            segmentSpacing.C = maxC;
                        }
                    }
                    segments.V();
                }
            }
        }

        /// <summary>
        /// Debug dump that prints each node of h.k() followed by its out-edges, one tab-indented
        /// edge per line; it only writes and changes nothing.
        /// </summary>
        protected void b(KcX h)
        {
            sc nodes = h.k().S();
            while (nodes.W)
            {
                sH node = nodes.I;
                Kfr.k<string, TextWriter>(KXB.y(240, '\u00AE'), Hz.Xf.a<object, object, object>("\nNode [", node, "]: ", 814, '\u0352'), 674, '\u02FE');
                Kfr.k<string, TextWriter>(KXB.y(773, '\u035B'), "Outedges: ", 919, '\u03CB');
                sK outEdges = node.JJ();
                while (outEdges.W)
                {
                    Console.Out.WriteLine(string.Concat((object) "\t", (object) outEdges.D));
                    outEdges.V();
                }
                nodes.V();
            }
        }

        /// <summary>
        /// Prints a faces header, then one line per face from h.L() using that face's hd() text.
        /// </summary>
        protected void a(KcX h)
        {
            Kfr.k<string, TextWriter>(KXB.y(334, '\u0110'), "\nFaces: \n------", 157, '\u00C1');
            KwT faces = h.L();
            while (faces.W)
            {
                KXB.y(755, '\u02AD').WriteLine((object) faces.hd());
                faces.V();
            }
        }

        internal sealed partial class OJh : System.Collections.IComparer
        {
            /// <summary>
            /// Orders wo items by the rank S gives their m keys, ascending. Equal ranks return 0,
            /// so the order of such items depends on the sort that uses this comparer. An argument
            /// that is not a wo makes the cast throw InvalidCastException.
            /// </summary>
            public int Compare(object h, object i)
            {
                wo first = (wo) h;
                wo second = (wo) i;
                wQ firstKey = first.m;
                wQ secondKey = second.m;
                int firstRank = this.S(firstKey);
                int secondRank = this.S(secondKey);
                if (firstRank < secondRank)
                    return -1;
                if (firstRank > secondRank)
                    return 1;
                return 0;
            }
        }
    }
}

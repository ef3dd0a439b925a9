/*
 * Bdn configures a layout on a graph that oX must accept. In oE it either hands the graph to the
 * inherited f, or runs C and then a fresh SF stage, and it keeps its label flags in step with the
 * translator w and the flag F. BdM calls graph.c on edges marked under the key cna and on a
 * computed edge set, runs its core stage B, calls graph.gs on those edges again, and then marks
 * them true in a temporary map for an optional follow-up stage. BdC moves every node through an
 * ordered list of transforms, each built from one piecewise distance curve. Nested helpers, enums
 * and interfaces complete the namespace.
 */
namespace M
{
    public partial class Bdn : Iy
    {
        /// <summary>
        /// Holds a BdB value. The Y setter admits only 0 through 5, which are the six BdB members.
        /// </summary>
        private sbyte policy;
        private System.Collections.IComparer comparer;
        /// <summary>
        /// style and mode keep enum values as int, and x and R convert with casts. Any int that
        /// arrives through a cast is stored without a check.
        /// </summary>
        private int style;
        private int mode;
        /// <summary>
        /// Backs D. The D setter also writes the opposite value to the interface member a.
        /// </summary>
        private bool restricted;
        /// <summary>
        /// Backs c. In IsSpecialCase it is the one setting that lets policy W reach the C and SF
        /// path.
        /// </summary>
        private bool secondaryFlag;
        private double spacingA;
        private double spacingB;
        private bool nodeLabeling;
        private bool edgeLabeling;
        /// <summary>
        /// Backs Q. It is compared exactly against 0.3, and only when mode is Bda.U.
        /// </summary>
        private double offsetRatio;
        /// <summary>
        /// Backs Alignment. Any value other than exactly 0.5 sends oE to the f path when strategy
        /// is Q.
        /// </summary>
        private double alignment;
        /// <summary>
        /// Backs H. Only BeF.WcM.Q lets oE reach C and SF.
        /// </summary>
        private BeF.WcM strategy;
        /// <summary>
        /// Passes the current D setting to Ue.p, so whether a graph is accepted depends on D at the
        /// time of the call. oE runs this check before any layout work.
        /// </summary>
        public override bool oX(rH graph)
        {
            return Ue.p(graph, D);
        }

        public virtual bool c
        {
            get { return secondaryFlag; }
            set { secondaryFlag = value; }
        }

        /// <summary>
        /// The getter casts the stored sbyte back to BdB. The setter rejects anything outside 0..5
        /// with an ArgumentException and keeps the old value. For example, (BdB)6 throws "Invalid
        /// policy: 6".
        /// </summary>
        public virtual BdB Y
        {
            get { return (BdB) policy; }
            set
            {
                switch ((sbyte)value)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    {
                        policy = (sbyte) value;
                        break;
                    }
                    default:
                    {
                        throw new System.ArgumentException("Invalid policy: " + (sbyte) value);
                    }
                }
            }
        }

        /// <summary>
        /// Returns 3 when R is Bda.K and 1 otherwise. In WAy a side of 3 is resolved per edge by
        /// position, and 1 gives an offset with a positive first coordinate.
        /// </summary>
        private sbyte DefaultSide()
        {
            if (R == Bda.K)
            {
                return 3;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Setting D stores restricted and writes the opposite value to a through the Iy interface,
        /// so D = true sets a to false. oX and HasSuitableStructure both read D.
        /// </summary>
        public virtual bool D
        {
            get { return restricted; }
            set
            {
                restricted = value;
                ((Iy) this).a = !value;
            }
        }

        /// <summary>
        /// The validity check comes first, and a rejected graph throws
        /// InvalidGraphStructureException before f or C runs. After that, exactly one branch
        /// executes: f alone, or C followed by SF.
        /// </summary>
        public override void oE(rH graph)
        {
            if (!oX(graph))
            {
                throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
            }

            if (IsSpecialCase(graph))
            {
                f(graph);
                return;
            }

            // Reached only when IsSpecialCase returns false. C must finish before SF.gr sees the
            // same graph.
            C(graph);
            new SF().gr(graph);
        }

        /// <summary>
        /// Returns true, which selects f, for every strategy except BeF.WcM.Q. Under Q it returns
        /// true when any of these holds: a label flag is on, HasSuitableStructure holds, alignment
        /// is not exactly 0.5, mode is U with offsetRatio not exactly 0.3, or policy is x, A, F, p
        /// or T, or W with secondaryFlag off. Example: Q, policy W, c = true, alignment 0.5, mode K
        /// and both labels off gives false.
        /// </summary>
        private bool IsSpecialCase(rH graph)
        {
            if (strategy == BeF.WcM.Q)
            {
                if (nodeLabeling || edgeLabeling || HasSuitableStructure(graph))
                {
                    return true;
                }

                // Exact floating comparison with no tolerance.
                if (alignment != 0.5d)
                {
                    return true;
                }

                // mode is stored as int, so Bda.U is cast before the comparison. offsetRatio is
                // examined only in mode U.
                if (mode == (int) Bda.U && offsetRatio != 0.3d)
                {
                    return true;
                }

                // x, A, F and p are 0 to 3 and T is 4. Only W (5) can reach false, and only when
                // secondaryFlag is set.
                BdB current = (BdB) policy;
                if (current == BdB.p || current == BdB.A || current == BdB.F || current == BdB.x)
                {
                    return true;
                }

                if (current == BdB.W && !secondaryFlag)
                {
                    return true;
                }

                return current == BdB.T;
            }

            return true;
        }

        /// <summary>
        /// True only when D is set, FH.N accepts the graph and FH.R rejects it. With D off it
        /// returns false without calling FH at all.
        /// </summary>
        private bool HasSuitableStructure(rH graph)
        {
            if (D)
            {
                if (FH.N(graph))
                {
                    return !FH.R((zaldaNia.jalsaTro.Algorithms.Graph) graph);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true only when X is on, a provider is registered under Fz.I, and that provider's
        /// entry for edge is an Fx array with at least one element.
        /// </summary>
        private bool HasLabels(Bz edge, zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            Bx labels = graph.gJ(Fz.I);
            if (!X)
            {
                return false;
            }
            else
            {
                if (labels == null)
                {
                    return false;
                }

                Fx[] edgeLabels = (Fx[]) labels.I(edge);
                if (edgeLabels == null)
                {
                    return false;
                }
                else
                {
                    return edgeLabels.Length > 0;
                }
            }
        }

        public virtual System.Collections.IComparer Comparer
        {
            get { return comparer; }
            set { comparer = value; }
        }

        /// <summary>
        /// Stored as int and cast back on read, so any value set through a cast comes back
        /// unchanged.
        /// </summary>
        public virtual BCz x
        {
            get { return (BCz) style; }
            set { style = (int) value; }
        }

        /// <summary>
        /// Read by DefaultSide, and through mode by IsSpecialCase.
        /// </summary>
        public virtual Bda R
        {
            get { return (Bda) mode; }
            set { mode = (int) value; }
        }

        public virtual double a
        {
            get { return spacingA; }
            set { spacingA = value; }
        }

        public virtual double j
        {
            get { return spacingB; }
            set { spacingB = value; }
        }

        /// <summary>
        /// Each assignment runs UpdateLabeling. While any label flag is on, w is replaced by a new
        /// vd, so settings made on the previous w are not carried over.
        /// </summary>
        public virtual bool B
        {
            get { return nodeLabeling; }
            set
            {
                nodeLabeling = value;
                UpdateLabeling();
            }
        }

        public virtual bool X
        {
            get { return edgeLabeling; }
            set
            {
                edgeLabeling = value;
                UpdateLabeling();
            }
        }

        /// <summary>
        /// When either flag is on, a new vd becomes w, with e and O taken from edgeLabeling and v
        /// from nodeLabeling, and F is set true. When both are off, F is set false and w keeps
        /// whatever it held. Example: B = true and X = false gives a vd with e = O = false, v =
        /// true, and F = true.
        /// </summary>
        private void UpdateLabeling()
        {
            if (edgeLabeling)
            {
                w = new vd();
                Gy translator = w;
                if (!(translator is vd))
                {
                    throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
                }

                ((vd) translator).e = edgeLabeling;
                ((vd) translator).O = edgeLabeling;
                ((vd) translator).v = nodeLabeling;
            }
            else
            {
                if (nodeLabeling)
                {
                    w = new vd();
                    Gy translator = w;
                    if (!(translator is vd))
                    {
                        throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
                    }

                    ((vd) translator).e = edgeLabeling;
                    ((vd) translator).O = edgeLabeling;
                    ((vd) translator).v = nodeLabeling;
                }
                else
                {
                    ((Iy) this).F = false;
                    return;
                }
            }

            ((Iy) this).F = true;
        }

        /// <summary>
        /// Backs offsetRatio. It matters in IsSpecialCase only when R is Bda.U.
        /// </summary>
        public virtual double Q
        {
            get { return offsetRatio; }
            set { offsetRatio = value; }
        }

        public virtual double Alignment
        {
            get { return alignment; }
            set { alignment = value; }
        }

        /// <summary>
        /// Backs strategy. Any value other than BeF.WcM.Q makes oE always use f.
        /// </summary>
        public virtual BeF.WcM H
        {
            get { return strategy; }
            set { strategy = value; }
        }

        /// <summary>
        /// A loop over an int state. Each case stores a partial result or picks the next state,
        /// several of them from entries of shared arrays. The only exit is case 10, which returns
        /// result as Type, or null when result holds no Type. State 2 has no case of its own, so
        /// the first pass goes to default, which resets round and moves to 9.
        /// </summary>
        internal static System.Type t<T0>(T0 type, int first, int second) where T0 : System.Type
        {
            System.Runtime.InteropServices._Type result = default(System.Runtime.InteropServices._Type);
            int value = 0;
            int square = 0;
            int round = 0;
            char[] chars = vp.Ly.I;
            byte[] bytes = IO.Hx;
            int[] numbers = Mz.G;
            byte[] moreBytes = vv.qt;
            int[] moreNumbers = BB.Wu.qs;
            int state = 2;
            while (true)
            {
                switch (state)
                {
                    case 0:
                    case 8:
                    {
                        // Stores the generic type definition of type. The next state comes from an
                        // array entry.
                        result = type.GetGenericTypeDefinition();
                        state = bytes[246] - 215;
                        break;
                    }

                    case 1:
                    {
                        // Reached from 11 and 12 with value 1055 and square 1055 * 1055 = 1113025.
                        // Adding 1055 gives 1114080, which is even, so the even branch is taken.
                        square = value + square;
                        if (square % 2 != 0)
                        {
                            state = moreBytes[382] - 243;
                        }
                        else
                        {
                            state = numbers[128] - 21629;
                        }

                        break;
                    }

                    case 3:
                    {
                        state = moreNumbers[14] - 37044;
                        break;
                    }

                    case 4:
                    {
                        // After storing typeof(IS), state 12 increments round, so the next pass
                        // through 7 or 9 XORs a different round into the selector.
                        result = typeof (IS);
                        state = 12;
                        break;
                    }

                    case 6:
                    {
                        result = type.MakeArrayType();
                        state = bytes[184] / 6;
                        break;
                    }

                    case 7:
                    case 9:
                    {
                        // The selector is ((second ^ first) - 45) ^ round, because subtraction
                        // binds tighter than XOR. A value of 0 leads to state 6, which stores
                        // type.MakeArrayType(); other values take states from array entries.
                        switch ((second ^ first) - 45 ^ round)
                        {
                            case 0:
                            {
                                state = 6;
                                break;
                            }

                            case 1:
                            {
                                state = bytes[520];
                                break;
                            }

                            default:
                            {
                                state = chars[140] - 57668;
                                break;
                            }
                        }

                        break;
                    }

                    case 10:
                    {
                        return result as System.Type;
                    }

                    case 11:
                    {
                        value = 1055;
                        square = value * value;
                        state = 1;
                        break;
                    }

                    case 12:
                    {
                        round++;
                        value = 1055;
                        square = value * value;
                        state = 1;
                        break;
                    }

                    default:
                    {
                        round = 0;
                        state = 9;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same loop shape as t. It starts at 1, which falls to default (round = 0, state 9), and
        /// it leaves only through case 3, which casts result to ConstructorInfo. Cases 2, 6 and 7
        /// also write to the shared array Lq.WBK.E.
        /// </summary>
        internal static System.Reflection.ConstructorInfo r<T0>(T0 type, System.Type[] parameterTypes, int first, short second) where T0 : System.Type
        {
            object result = null;
            int square = 0;
            int round = 0;
            char[] chars = vp.Ly.I;
            int[] numbers = FF.sz.qA;
            int[] moreNumbers = BMj.qE;
            char[] moreChars = BBL.Hr;
            char[] extraChars = LB.qY;
            byte[] bytes = UM.qO;
            int state = 1;
            while (true)
            {
                switch (state)
                {
                    case 0:
                    {
                        // Type.GetConstructor returns null when no public instance constructor
                        // matches parameterTypes, so the value returned in case 3 may be null.
                        result = type.GetConstructor(parameterTypes);
                        state = moreNumbers[177] - 64393;
                        break;
                    }

                    case 2:
                    case 7:
                    {
                        result = null;
                        int next = numbers[34];
                        // ANDing with second and 38 means entry 61 can only lose set bits, never
                        // gain them.
                        Lq.WBK.E[61] = (char) (Lq.WBK.E[61] & second & 38);
                        state = next - 50433;
                        break;
                    }

                    case 3:
                    {
                        return (System.Reflection.ConstructorInfo) result;
                    }

                    case 5:
                    {
                        if (square % 2 != 0)
                        {
                            state = extraChars[162] - 61519;
                        }
                        else
                        {
                            state = 3;
                        }

                        break;
                    }

                    case 6:
                    {
                        int next = numbers[34];
                        Lq.WBK.E[61] = (char) (Lq.WBK.E[61] & second & 38);
                        state = next - 50433;
                        break;
                    }

                    case 8:
                    {
                        round++;
                        // These two lines leave square = second * (second + 1), a product of
                        // consecutive integers and therefore even. A short squared fits in int.
                        square = second * second;
                        square = second + square;
                        state = moreChars[82] - 6494;
                        break;
                    }

                    case 9:
                    {
                        // The selector is ((second ^ first) - 64) ^ round. A value of 0 leads to
                        // case 0 and the GetConstructor call.
                        switch ((second ^ first) - 64 ^ round)
                        {
                            case 0:
                            {
                                state = 0;
                                break;
                            }

                            default:
                            {
                                state = chars[165] - 59130;
                                break;
                            }
                        }

                        break;
                    }

                    case 10:
                    {
                        square = second + square;
                        state = moreChars[82] - 6494;
                        break;
                    }

                    case 11:
                    {
                        state = bytes[15] / 2;
                        break;
                    }

                    default:
                    {
                        round = 0;
                        state = 9;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// An Ue subclass bound to its Bdn. Both overrides read owner.edgeLabeling at each call, so
        /// changing X on the owner takes effect without rebuilding this object.
        /// </summary>
        private sealed class WAT : Ue
        {
            private readonly Bdn owner;

            /// <summary>
            /// Takes the base result and, with edge labeling on, passes it to a Bed built from node
            /// and H through x, with 0, gap and G(). The same result object is returned either way.
            /// </summary>
            protected internal override Ue.ox Bc(rF node)
            {
                Ue.ox result = base.Bc(node);
                if (owner.edgeLabeling)
                {
                    Bed placer = new Bed(node, H);
                    placer.x(result, 0, gap, G());
                }

                return result;
            }

            /// <summary>
            /// With edge labeling on, base.n is false only while base.BI runs and is then set to
            /// true, whatever it held before. If base.BI throws, n stays false.
            /// </summary>
            protected override Ue.ox BI(rF node)
            {
                if (owner.edgeLabeling)
                {
                    base.n = false;
                    Ue.ox result = base.BI(node);
                    base.n = true;
                    return result;
                }
                else
                {
                    return base.BI(node);
                }
            }

            /// <summary>
            /// The third argument to placer.x in Bc.
            /// </summary>
            private double gap = 2d;

            internal WAT(Bdn owner)
            {
                this.owner = owner;
            }
        }

        private sealed class WAy : Un
        {
            private readonly sbyte side;
            private readonly sbyte secondary;

            internal WAy(sbyte side, sbyte secondary)
            {
                this.side = side;
                this.secondary = secondary;
            }

            /// <summary>
            /// Builds an offset for edge = node.m from size and passes it to graph.S: side 1 gives
            /// (k/2, 0), side 2 gives (-k/2, 0), and any other value gives (0, -g/2), where k and g
            /// are size.k() and size.g(). Side 3 is first resolved by position, so siblings
            /// alternate. Example: an edge with two entries before it resolves to side 1, and with
            /// size.k() = 40 the offset is (20, 0).
            /// </summary>
            protected void O(rF node, rH graph, BeC size)
            {
                Bz edge = node.m;
                sbyte current = side;
                if (current == 3)
                {
                    rF source = edge.R;
                    bool even = true;
                    rB cursor = source.m();
                    // Stops at the entry whose m is node, or when the cursor runs out, in which
                    // case the total count decides. even flips once for each entry passed, so an
                    // even count gives side 1 and an odd count gives side 2.
                    while (cursor.I)
                    {
                        Bz candidate = cursor.x;
                        if (candidate.m == node)
                        {
                            break;
                        }

                        even = !even;
                        cursor.X();
                    }

                    if (even)
                    {
                        current = 1;
                    }
                    else
                    {
                        current = 2;
                    }
                }

                switch (current)
                {
                    case 1:
                    {
                        graph.S(edge, new BS(size.k() * 0.5d, 0d));
                        return;
                    }

                    case 2:
                    {
                        graph.S(edge, new BS(-size.k() * 0.5d, 0d));
                        return;
                    }
                }

                graph.S(edge, new BS(0d, -size.g() * 0.5d));
            }
        }
    }

    public class BdM : Gt
    {
        /// <summary>
        /// Key read by gr through graph.gJ. Edges for which the registered provider's z returns
        /// true go through graph.c before anything else.
        /// </summary>
        public static readonly System.Object cna = "TreeReductionStage#NON_TREE_EDGES_DPKEY";
        private Gz stage;
        private System.Object markerKey;

        /// <summary>
        /// Accepts every graph.
        /// </summary>
        public override bool gc(rH graph)
        {
            return true;
        }

        /// <summary>
        /// Order: graph.c on marked edges, then CU.W and GC.m, then graph.V on the first group and
        /// graph.c on pending, then B. After that come graph.gs on pending and on removed, a marks
        /// map, Y, and finally graph.NV.
        /// </summary>
        public override void gr(rH graph)
        {
            // Without a provider under cna this step is skipped and removed stays empty.
            Bx marked = graph.gJ(cna);
            rK removed = new rK();
            if (marked != null)
            {
                rB edges = graph.Me();
                while (edges.I)
                {
                    if (marked.z(edges.x))
                    {
                        graph.c(edges.x);
                        // Recorded so the loop near the end can pass the edge to graph.gs again.
                        removed.Add(edges.x);
                    }

                    edges.X();
                }
            }

            // Both groups are computed after the marked edges went through graph.c, so they see
            // the graph in that state.
            rK firstGroup = CU.W(graph);
            rK secondGroup = GC.m(graph);
            rK pending = new rK(graph.Me());
            pending.g((rW) secondGroup);
            rB firstCursor = firstGroup.m();
            while (firstCursor.I)
            {
                graph.V(firstCursor.x);
                firstCursor.X();
            }

            rB hideCursor = pending.m();
            while (hideCursor.I)
            {
                graph.c(hideCursor.x);
                hideCursor.X();
            }

            // The core stage runs between the graph.c and graph.gs loops over pending.
            B.gr(graph);

            rB restoreCursor = pending.m();
            while (restoreCursor.I)
            {
                graph.gs(restoreCursor.x);
                restoreCursor.X();
            }

            // Removed edges go through graph.gs after pending, the reverse of the order in which
            // they went through graph.c.
            rB removedCursor = removed.m();
            while (removedCursor.I)
            {
                graph.gs(removedCursor.x);
                removedCursor.X();
            }

            // After t with removed, every edge in pending is marked true in a fresh map from
            // graph.MN.
            pending.t(removed);
            ra marks = graph.MN();
            rB markCursor = pending.m();
            while (markCursor.I)
            {
                marks.k(markCursor.x, true);
                markCursor.X();
            }

            // The map is passed to graph.NV only after Y has finished with it.
            Y(graph, marks);
            graph.NV(marks);
        }

        /// <summary>
        /// Does nothing when no stage is set. When markerKey is set, the provider already under
        /// that key is saved and marks takes its place while the stage runs. Afterwards graph.Nd is
        /// called on markerKey and any saved provider is registered again, so an earlier
        /// registration survives.
        /// </summary>
        protected virtual void Y(rH graph, ra marks)
        {
            if (stage == null)
            {
                return;
            }

            Bx previous = null;
            if (markerKey != null)
            {
                previous = graph.gJ(markerKey);
                graph.D(markerKey, marks);
            }

            // Assigning marks directly lets a WAL stage read them even when markerKey is null.
            if (stage is BdM.WAL)
            {
                ((BdM.WAL) stage).n = marks;
            }

            stage.gr(graph);
            graph.Nd(markerKey);
            if (previous != null)
            {
                graph.D(markerKey, previous);
            }
        }

        /// <summary>
        /// The follow-up stage run by Y. Null disables it.
        /// </summary>
        public virtual Gz c
        {
            get { return stage; }
            set { stage = value; }
        }

        public virtual object MarkerKey
        {
            get { return markerKey; }
            set { markerKey = value; }
        }

        /// <summary>
        /// Creates a WAL, which reads marks through its n field once Y sets it.
        /// </summary>
        public virtual Gz Y()
        {
            return new WAL();
        }

        /// <summary>
        /// A stage that calls Sn.G on every edge its n map reports true. While n is null, gr does
        /// nothing.
        /// </summary>
        internal sealed class WAL : Gz
        {
            /// <summary>
            /// Set by BdM.Y just before gr runs.
            /// </summary>
            internal Bx n;

            public bool gc(rH graph)
            {
                return true;
            }

            public void gr(rH graph)
            {
                if (n != null)
                {
                    rB edges = graph.Me();
                    while (edges.I)
                    {
                        if (n.z(edges.x))
                        {
                            Sn.G(graph, edges.x);
                        }

                        edges.X();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keeps transforms in insertion order and applies all of them, in that order, to every node in
    /// gr.
    /// </summary>
    public class BdC : Gz
    {
        private rI transforms;
        public BdC()
        {
            transforms = new rv();
        }

        /// <summary>
        /// Appends a WAp with aspect 1, so its distance is measured the same way on both axes.
        /// </summary>
        public virtual void m(BS center, double inner, double outer, double factor)
        {
            transforms.Add(new BdC.WAp(center, inner, outer, factor));
        }

        /// <summary>
        /// Arguments go in this order to the WAz constructor, which takes inner, outer, scale,
        /// factor, with scale before factor.
        /// </summary>
        public virtual void x(BS center, double inner, double outer, double scale, double factor)
        {
            transforms.Add(new BdC.WAz(center, inner, outer, scale, factor));
        }

        public virtual bool gc(rH graph)
        {
            return true;
        }

        /// <summary>
        /// For each node, loads graph.N and graph.S into eh and ei, runs every transform on that
        /// point and writes the result back with graph.x. Transforms compose: the second one sees
        /// the output of the first. One point object serves all nodes, and both fields are
        /// overwritten before any transform reads them.
        /// </summary>
        public virtual void gr(rH graph)
        {
            rL.eJ point = new rL.eJ();
            rG nodes = graph.Mg();
            while (nodes.I)
            {
                point.eh = graph.N(nodes.a);
                point.ei = graph.S(nodes.a);
                for (int index = 0; index < transforms.l; index++)
                {
                    BdC.WAo transform = (BdC.WAo) transforms.B(index);
                    transform.wy(point);
                }

                graph.x(nodes.a, point.eh, point.ei);
                nodes.X();
            }
        }

        /// <summary>
        /// Applies a single WAp with aspect 1 once, without keeping it in any list.
        /// </summary>
        public static void R(rH graph, double centerX, double centerY, double inner, double outer, double factor)
        {
            a(graph, new BdC.WAp(new BS(centerX, centerY), inner, outer, factor));
        }

        public static void Y(rH graph, double centerX, double centerY, double inner, double outer, double scale, double factor)
        {
            a(graph, new BdC.WAz(new BS(centerX, centerY), inner, outer, scale, factor));
        }

        /// <summary>
        /// The same per-node loop as gr, but with one transform and without a BdC instance.
        /// </summary>
        public static void a(rH graph, BdC.WAo transform)
        {
            rL.eJ point = new rL.eJ();
            rG nodes = graph.Mg();
            while (nodes.I)
            {
                point.eh = graph.N(nodes.a);
                point.ei = graph.S(nodes.a);
                transform.wy(point);
                graph.x(nodes.a, point.eh, point.ei);
                nodes.X();
            }
        }

        /// <summary>
        /// The curve maps a distance d below inner to d*factor, between inner and outer to d*factor
        /// - (d-inner)^2*curvature, and from outer on to offset + d - outer. Adjacent pieces agree
        /// in value and slope at inner and at outer.
        /// </summary>
        private sealed class WAp : BdC.WAo
        {
            private BS center;
            private double inner;
            private double outer;
            private double factor;
            private double curvature;
            private double offset;
            private double aspect;

            public WAp(BS center, double inner, double outer, double factor)
                : this(center, inner, outer, 1d, factor)
            {
            }

            public WAp(BS center, double inner, double outer, double aspect, double factor)
            {
                this.center = center;
                this.inner = inner;
                this.outer = outer;
                this.factor = factor;
                this.aspect = aspect;
                // With this curvature the middle piece has slope factor at inner and 1 at outer,
                // matching its neighbors. Example: inner 10, outer 30, factor 2 gives curvature
                // 1/40 = 0.025. When outer equals inner the divisor is zero, which in double gives
                // infinity or NaN rather than an exception.
                curvature = (factor - 1d) / (2d * (outer - inner));
                // offset is the value of the middle piece at outer, so the outer piece starts
                // where the middle one ends. For the example it is 2*30 - 0.025*400 = 50.
                offset = factor * outer - curvature * (outer - inner) * (outer - inner);
            }

            /// <summary>
            /// dy is divided by aspect first, so the curve acts on a stretched distance, and the
            /// point then moves along its ray from center. With the example values, distance 5 maps
            /// to 10, 20 maps to 40 - 0.025*100 = 37.5, and 40 maps to 50 + 10 = 60.
            /// </summary>
            public void wy(rL.eJ point)
            {
                double dx = point.eh - center.ax;
                double dy = (point.ei - center.ay) / aspect;
                double distance = pI.B(dx * dx + dy * dy, 'Ƨ', 469);
                // A distance value of 0 leaves the point untouched, which also avoids dividing by
                // it below.
                if (distance != 0d)
                {
                    double scaled;
                    if (distance < inner)
                    {
                        scaled = distance * factor;
                    }
                    else
                    {
                        if (distance < outer)
                        {
                            scaled = distance * factor - (distance - inner) * (distance - inner) * curvature;
                        }
                        else
                        {
                            scaled = offset + distance - outer;
                        }
                    }

                    // Scaling dx and dy by scaled/distance keeps the direction, and multiplying dy
                    // by aspect undoes the earlier division.
                    point.eh = center.ax + dx * scaled / distance;
                    point.ei = center.ay + aspect * dy * scaled / distance;
                }
            }
        }

        /// <summary>
        /// Runs the same curve separately on the horizontal and vertical offsets instead of on one
        /// radial distance.
        /// </summary>
        private sealed class WAz : BdC.WAo
        {
            private BS center;
            private double scale;
            private double inner;
            private double outer;
            private double factor;
            private double curvature;
            private double offset;

            public WAz(BS center, double inner, double outer, double scale, double factor)
            {
                this.center = center;
                this.inner = inner;
                this.outer = outer;
                this.scale = scale;
                this.factor = factor;
                curvature = (factor - 1d) / (2d * (outer - inner));
                offset = factor * outer - curvature * (outer - inner) * (outer - inner);
            }

            public void wy(rL.eJ point)
            {
                double dx = point.eh - center.ax;
                double dy = point.ei - center.ay;
                // This distance comes from dx alone. The update is skipped only when both this
                // value and dy are 0.
                double distance = pI.B(dx, 'ƚ', 489);
                if (distance != 0d || dy != 0d)
                {
                    double scaled;
                    if (distance < inner)
                    {
                        scaled = distance * factor;
                    }
                    else
                    {
                        if (distance < outer)
                        {
                            scaled = distance * factor - (distance - inner) * (distance - inner) * curvature;
                        }
                        else
                        {
                            scaled = offset + distance - outer;
                        }
                    }

                    // The new x keeps the sign of dx: dx > 0 gives center.ax + scaled, and any
                    // other dx, including 0, gives center.ax - scaled.
                    rL.eJ horizontal = point;
                    double originX = center.ax;
                    double shiftX;
                    if (dx > 0d)
                    {
                        shiftX = scaled;
                    }
                    else
                    {
                        shiftX = -scaled;
                    }

                    horizontal.eh = originX + shiftX;
                    // The y value is multiplied by scale before the curve and divided by it
                    // afterwards, so scale shifts where the thresholds fall. With scale 2, inner
                    // 10 is reached at a pI.B result of 5.
                    distance = pI.B(dy, '̓', 864) * scale;
                    if (distance < inner)
                    {
                        scaled = distance * factor;
                    }
                    else
                    {
                        if (distance < outer)
                        {
                            scaled = distance * factor - (distance - inner) * (distance - inner) * curvature;
                        }
                        else
                        {
                            scaled = offset + distance - outer;
                        }
                    }

                    rL.eJ vertical = point;
                    double originY = center.ay;
                    double shiftY;
                    if (dy > 0d)
                    {
                        shiftY = scaled;
                    }
                    else
                    {
                        shiftY = -scaled;
                    }

                    // Dividing by scale reverses the earlier multiplication. A scale of 0 makes
                    // the divisor zero.
                    vertical.ei = originY + shiftY / scale;
                }
            }
        }

        /// <summary>
        /// Contract for BdC transforms: wy receives a point whose eh and ei hold a node's
        /// coordinates.
        /// </summary>
        public interface WAo
        {
            void wy(rL.eJ p0);
        }
    }

    public enum BBB : sbyte
    {
        n = 0,
        l = 1,
        x = 2
    }

    internal interface BBI
    {
        void ow();
    }

    internal interface BBU
    {
        double ow(Baq p0, BaM p1);
    }

    internal interface BBW
    {
        void Ec(BaM p0);
        void Er(BBv p0);
        void Ev(rI p0);
        void Ez(BBU p0);
        void on();
    }

    public enum BBa : sbyte
    {
        Y = 0,
        J = 1
    }

    internal interface BBp
    {
        Baq Xl(rF p0);
        BBy XI(Bz p0);
        int oJ();
        /// <summary>
        /// SpecialName only sets a metadata flag. In C# these are still called as ordinary
        /// parameterless methods.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        double dk();
        [System.Runtime.CompilerServices.SpecialName]
        double dl();
        [System.Runtime.CompilerServices.SpecialName]
        double dm();
        [System.Runtime.CompilerServices.SpecialName]
        double dg();
        [System.Runtime.CompilerServices.SpecialName]
        double dh();
        [System.Runtime.CompilerServices.SpecialName]
        double di();
        [System.Runtime.CompilerServices.SpecialName]
        double dp();
        [System.Runtime.CompilerServices.SpecialName]
        double df();
        [System.Runtime.CompilerServices.SpecialName]
        Bad dj();
        [System.Runtime.CompilerServices.SpecialName]
        int de();
        [System.Runtime.CompilerServices.SpecialName]
        rH @do();
    }

    internal interface BBq
    {
        void EH(BBI p0);
        void Eu(BaM p0);
        bool oD();
        void El(BaM p0);
        bool ot();
        void oJ(Bz p0, double p1);
        void oB(rF p0, double p1);
        void oq(rF p0, double p1);
        void oP(rF p0, double p1);
        void oX(rF p0, double p1);
        void oE(rF p0, double p1);
        void ok(rF p0, double p1);
        void oA(rF p0, Bad p1);
        void MH(rF p0, double p1, double p2);
        void EI(rF p0);
        /// <summary>
        /// Overloads oD() and ot() above, differing by parameter list.
        /// </summary>
        Bae.WVy oD(Bae p0, System.Object p1);
        Bae.WVT ot(Bae p0, System.Object p1);
    }

    internal interface BBv
    {
        void Mu(Bae.WVT p0, BaM p1, BaI p2);
    }

    internal interface BBy
    {
        [System.Runtime.CompilerServices.SpecialName]
        double al();
        [System.Runtime.CompilerServices.SpecialName]
        double am();
        [System.Runtime.CompilerServices.SpecialName]
        Baq an();
        [System.Runtime.CompilerServices.SpecialName]
        Baq ao();
    }

    public interface BCB
    {
        void Jz(rF p0, System.Object p1);
        void Bs(rF p0, System.Object p1);
        rF Jw();
        rF Y
        {
            get;
        }

        void JH();
        bool ws(rF p0);
        System.Object wg(rF p0);
        bool I
        {
            get;
        }

        int Jl();
    }

    public enum BCH : int
    {
        g = 0,
        f = 1,
        x = 2,
        S = 3
    }

    /// <summary>
    /// Members are declared out of numeric order, from x = 1 through p = 0. Casts and comparisons
    /// use the numbers, not the declaration order.
    /// </summary>
    public enum BCI : sbyte
    {
        x = 1,
        h = 3,
        Q = 2,
        p = 0
    }

    public enum BCO : sbyte
    {
        Y = 0,
        c = 1
    }

    public interface BCS : Ud
    {
        System.Collections.IComparer Jt();
    }

    /// <summary>
    /// No member is 0, so default(BCW) is a value without a name.
    /// </summary>
    public enum BCW : sbyte
    {
        a = 1,
        B = 2,
        r = 3,
        G = 4
    }

    /// <summary>
    /// Out of numeric order and with no 0 member, as in BCW.
    /// </summary>
    public enum BCn : sbyte
    {
        Y = 1,
        J = 4,
        F = 3,
        a = 2
    }

    public enum BCt : sbyte
    {
        R = 0,
        m = 1,
        Y = 2,
        q = 3,
        U = 4,
        N = 5,
        d = 6,
        I = 7
    }

    /// <summary>
    /// M = 0 is declared last, so default(BCv) is M.
    /// </summary>
    public enum BCv : sbyte
    {
        p = 1,
        u = 2,
        A = 3,
        N = 4,
        C = 5,
        M = 0
    }

    public enum BCx : int
    {
        H = 0,
        C = 1
    }

    /// <summary>
    /// Distinct powers of two, 1 to 8, with no member for 0.
    /// </summary>
    public enum BCy : sbyte
    {
        i = 1,
        m = 2,
        Q = 4,
        b = 8
    }

    /// <summary>
    /// Bdn.x stores these values as int in its style field.
    /// </summary>
    public enum BCz : int
    {
        q = 0,
        a = 1,
        d = 2
    }

    internal interface BFK
    {
        void FJ(Bz p0, Bz[] p1);
        void FB(Bz[] p0, Bz p1);
        void Mo(Bz p0, BGx[] p1, BGx[] p2);
        void MJ(Bz p0, BGx[] p1, BGx[] p2);
    }

    internal interface BFO : Bt
    {
        void Az(Bz[] p0);
    }

    internal interface BFS
    {
        [System.Runtime.CompilerServices.SpecialName]
        System.Object gx();
    }

    internal interface BFe
    {
        void Ar(BSy p0);
    }

    internal interface BFt
    {
        Bz XF(Bz p0);
    }

    internal interface BGC
    {
        void Ml(BGK p0, BFy p1, BFy p2);
    }

    internal interface BGH : Bt
    {
        [System.Runtime.CompilerServices.SpecialName]
        BGx hd();
    }

    internal interface BGp
    {
        /// <summary>
        /// Takes ten parameters; callers must pass them in this exact order.
        /// </summary>
        int s(zaldaNia.jalsaTro.Algorithms.Graph p0, rF p1, rF p2, ra p3, ra p4, int p5, rv p6, rv p7, ra p8, ra p9);
    }

    internal interface BGy : Bx
    {
        void @or(BGx p0, System.Object p1);
        void ov(BGx p0, bool p1);
        void oz(BGx p0, double p1);
        void Js(BGx p0, int p1);
    }

    internal interface BKI
    {
        [System.Runtime.CompilerServices.SpecialName]
        void a8(BGK p0);
        [System.Runtime.CompilerServices.SpecialName]
        bool a9();
        [System.Runtime.CompilerServices.SpecialName]
        double bg();
        [System.Runtime.CompilerServices.SpecialName]
        int bh();
        bool JM();
        void Jy();
        bool Do(rF p0);
        bool DJ(rF p0);
        int DB(rF p0);
        int Dq(rF p0);
        int DP(rF p0);
        int DX(rF p0);
    }

    internal interface BMU
    {
        bool Dl(zaldaNia.jalsaTro.Algorithms.Graph p0);
        bool DH(BSy p0);
    }

    internal interface BSG
    {
        void kc(BSS p0);
    }

    internal interface BSH
    {
        void Ac(BSK p0);
    }

    internal interface BSS
    {
        [System.Runtime.CompilerServices.SpecialName]
        BSS iv();
        [System.Runtime.CompilerServices.SpecialName]
        Bt it();
        [System.Runtime.CompilerServices.SpecialName]
        bool ix();
        [System.Runtime.CompilerServices.SpecialName]
        bool iw();
        [System.Runtime.CompilerServices.SpecialName]
        int iu();
    }

    internal interface BSe
    {
        [System.Runtime.CompilerServices.SpecialName]
        BSS gy();
    }

    internal interface BaI : Bad
    {
        void oq();
        void Es(Bad p0);
        void Mw(double p0, double p1, double p2);
        void oo(Bad p0, double p1);
        void oP();
        void Eg(double p0);
        [System.Runtime.CompilerServices.SpecialName]
        double ex();
        [System.Runtime.CompilerServices.SpecialName]
        void ey(double p0);
        [System.Runtime.CompilerServices.SpecialName]
        double ez();
        [System.Runtime.CompilerServices.SpecialName]
        void e0(double p0);
        [System.Runtime.CompilerServices.SpecialName]
        double e1();
        [System.Runtime.CompilerServices.SpecialName]
        void e2(double p0);
        void Mn(double p0, double p1, double p2);
        void EM(double p0);
    }

    internal interface BaO
    {
        void EE(Bat p0);
    }

    internal interface BaW
    {
        bool EP(BaM p0);
        double EX(BaM p0);
    }

    internal interface Bad
    {
        double Xr(Bad p0);
        double oB();
        BaI oF(Bad p0, BaI p1);
        double Xv(Bad p0);
        double Xz(Bad p0);
        [System.Runtime.CompilerServices.SpecialName]
        double ex();
        [System.Runtime.CompilerServices.SpecialName]
        double ez();
        [System.Runtime.CompilerServices.SpecialName]
        double e1();
        [System.Runtime.CompilerServices.SpecialName]
        bool eu();
    }

    internal interface Baj
    {
        Bad MM(Baq p0, BaM p1, BaI p2);
    }

    internal interface Ban
    {
        void Fy(BaM p0, Bae p1);
    }

    internal interface Baq
    {
        [System.Runtime.CompilerServices.SpecialName]
        Bad h0();
        [System.Runtime.CompilerServices.SpecialName]
        double h1();
        [System.Runtime.CompilerServices.SpecialName]
        double h2();
        [System.Runtime.CompilerServices.SpecialName]
        double h3();
        [System.Runtime.CompilerServices.SpecialName]
        double h4();
        [System.Runtime.CompilerServices.SpecialName]
        double h5();
        [System.Runtime.CompilerServices.SpecialName]
        double h6();
        [System.Runtime.CompilerServices.SpecialName]
        Bad h7();
        [System.Runtime.CompilerServices.SpecialName]
        double h9();
        [System.Runtime.CompilerServices.SpecialName]
        double ia();
        [System.Runtime.CompilerServices.SpecialName]
        double ib();
        [System.Runtime.CompilerServices.SpecialName]
        double ic();
        [System.Runtime.CompilerServices.SpecialName]
        double ie();
        [System.Runtime.CompilerServices.SpecialName]
        rF h8();
        [System.Runtime.CompilerServices.SpecialName]
        bool hz();
        [System.Runtime.CompilerServices.SpecialName]
        Baq hy();
        [System.Runtime.CompilerServices.SpecialName]
        double id();
        [System.Runtime.CompilerServices.SpecialName]
        double @if();
        [System.Runtime.CompilerServices.SpecialName]
        bool hw();
        [System.Runtime.CompilerServices.SpecialName]
        bool hx();
    }

    /// <summary>
    /// Values 0 through 5 are exactly the range Bdn.Y accepts. IsSpecialCase lets only W reach the
    /// C and SF path.
    /// </summary>
    public enum BdB : sbyte
    {
        x = 0,
        A = 1,
        F = 2,
        p = 3,
        T = 4,
        W = 5
    }

    /// <summary>
    /// K makes Bdn.DefaultSide return 3. U makes IsSpecialCase check offsetRatio.
    /// </summary>
    public enum Bda : int
    {
        K = 0,
        U = 1
    }

    /// <summary>
    /// Starts at 2, so default(Bde) is 0, a value without a name.
    /// </summary>
    public enum Bde : sbyte
    {
        n = 2,
        G = 3
    }

    /// <summary>
    /// D = 2 is declared before B = 1; code compares by number.
    /// </summary>
    public enum BeH : sbyte
    {
        c = 0,
        D = 2,
        B = 1
    }

    internal interface BeI : rx
    {
        System.Collections.IComparer oy();
        System.Object oF();
        System.Object oo();
    }

    /// <summary>
    /// Values 1 and 2 have no member.
    /// </summary>
    public enum BeU : sbyte
    {
        G = 0,
        v = 3,
        o = 4
    }

    /// <summary>
    /// Bej, Bep and Bey share names and values but are distinct types, so moving a value between
    /// them needs an explicit cast.
    /// </summary>
    public enum Bej : sbyte
    {
        c = 0,
        D = 1,
        B = 2
    }

    public enum Bep : sbyte
    {
        c = 0,
        D = 1,
        B = 2
    }

    public enum Bey : sbyte
    {
        c = 0,
        D = 1,
        B = 2
    }

    internal interface BnG : HS
    {
        [System.Runtime.CompilerServices.SpecialName]
        void hb(BKy p0);
    }

    /// <summary>
    /// Same three-member shape as BeI, but extending GG instead of rx.
    /// </summary>
    internal interface BnL : GG
    {
        System.Collections.IComparer Fv();
        System.Object Fz();
        System.Object os();
    }

    internal interface BnS : BFe
    {
        [System.Runtime.CompilerServices.SpecialName]
        rB d5();
        [System.Runtime.CompilerServices.SpecialName]
        void d6(BKy p0);
        [System.Runtime.CompilerServices.SpecialName]
        void d7(ra p0);
        [System.Runtime.CompilerServices.SpecialName]
        rF d4();
        [System.Runtime.CompilerServices.SpecialName]
        rF d3();
    }

    internal interface Bry
    {
        void n(BrH.Wsc p0);
    }
}

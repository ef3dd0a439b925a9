/*
 * Orders the nodes inside each layer of a layered graph to lower the crossing count that GZ
 * computes. IZ drives a run: UZ allocates the shared state, and OZ fills the layer lists BE by a
 * traversal from a lowest-layer node. WZ then alternates downward and upward sweeps, where XZ or
 * BQ sort a layer by neighbour keys and SQ swaps adjacent nodes, and IZ retries from random orders
 * while rounds, time and crossings remain. All steps share es, the per-node positions, so each
 * restore of saved positions is followed by ApplyPositions. YZ drops the state and returns the
 * layers, so every run starts at UZ.
 */
namespace A
{
    /// <summary>
    /// Layer sequencer that orders the nodes within the layers of a layered graph
    /// in order to reduce edge crossings.
    /// </summary>
    public class UNE : FNE
    {
        /// <summary>
        /// These four values equal the side codes -2, -1, 0 and 1 that SideOf returns and that ZE
        /// and QE hold per edge.
        /// </summary>
        internal const int ek = -2;
        internal const int el = -1;
        internal const int em = 0;
        internal const int en = 1;

        /// <summary>
        /// Gives the layer index of a node through J; OZ, LayerCollector and LayerDistance read it,
        /// and UZ sets it from the layering argument of IZ.
        /// </summary>
        private IEE layerer;
        /// <summary>
        /// Per node index, the cell most recently placed in an open list for that node by
        /// CountNodeCrossings; null when none is waiting, and reset to null when the node itself is
        /// reached.
        /// </summary>
        private QEE[] pendingCells;
        /// <summary>
        /// Position of each node within its layer, indexed by node.U and numbered from 0. Every
        /// ordering step writes it, the edge comparers and crossing counters read it, and
        /// ApplyPositions expects each layer's entries to be exactly 0 to count-1.
        /// </summary>
        internal int[] es;
        /// <summary>
        /// Scratch array with one slot per node, shared by SortLayer and ApplyPositions; each call
        /// uses only the first count entries of one layer.
        /// </summary>
        private KSE[] nodeBuffer;
        /// <summary>
        /// Float sort key per node index, read by KeyComparer. XZ and BQ fill it with neighbour
        /// positions, IZ and RandomizeOrder with random values, and ApplyChainPositions with
        /// position plus a fraction.
        /// </summary>
        private float[] nodeKeys;
        /// <summary>
        /// Holds one adjusted neighbour position per edge for MedianPosition; UZ sizes it to the
        /// largest FE or VE count plus two.
        /// </summary>
        private float[] positionBuffer;
        private System.Collections.IComparer keyComparer;
        /// <summary>
        /// Port comparers JNE and DNE for in-edge and out-edge lists; only CountPortCrossings
        /// applies them.
        /// </summary>
        private System.Collections.IComparer inEdgePortComparer;
        private System.Collections.IComparer outEdgePortComparer;
        /// <summary>
        /// The graph of the current run; set in UZ and cleared in YZ.
        /// </summary>
        internal FZE ez;
        internal int W;
        /// <summary>
        /// One node list per layer, indexed by the layer number from layerer.J; the order of its
        /// cells is the order being optimized and is kept in step with es.
        /// </summary>
        internal VSE[] BE;
        /// <summary>
        /// Random source created in UZ; supplies the keys of the random restart rounds.
        /// </summary>
        private JJC random;
        /// <summary>
        /// Timestamp taken at the start of UZ; WithinTimeLimit measures against it, so the limit
        /// covers the whole IZ run.
        /// </summary>
        private long startTime;
        /// <summary>
        /// Scratch open lists reused by both crossing counters; each layer-pair count clears them
        /// first.
        /// </summary>
        private MBE upperOpen;
        private MBE lowerOpen;
        /// <summary>
        /// One cell per edge, indexed by edge.U, used only by the port-aware count. A cell whose K
        /// is null marks an edge that is not open; CountPortNodeCrossings sets K when it opens the
        /// edge and clears it when it closes it.
        /// </summary>
        private QEE[] edgeCells;
        /// <summary>
        /// Result of the last IZ run, returned by DZ.
        /// </summary>
        private int crossingCount;
        /// <summary>
        /// Key policy for XZ and BQ: 1 selects MedianPosition and 0 BarycenterPosition; any other
        /// value leaves the previous nodeKeys entry and only adds the tie term.
        /// </summary>
        private sbyte positionPolicy;
        /// <summary>
        /// When true, WZ runs the chain alignment rounds after its sweeps.
        /// </summary>
        private bool improveChains;
        /// <summary>
        /// Side code at the source end of each edge (1, -1, -2 or 0, see SideOf), indexed by
        /// edge.U; null when the graph has no source constraint data.
        /// </summary>
        internal int[] ZE;
        /// <summary>
        /// Side code at the target end of each edge; null when the graph has no target constraint
        /// data.
        /// </summary>
        internal int[] QE;
        /// <summary>
        /// Rank of each strong source constraint among its node's edges on the same side, from 1
        /// upward; 0 for edges without a strong constraint.
        /// </summary>
        internal int[] ME;
        /// <summary>
        /// Target-end ranks, built the same way as ME but from the incoming edges of each node.
        /// </summary>
        internal int[] FS;
        /// <summary>
        /// Set in UZ from whether the graph has a data provider under VS.
        /// </summary>
        private bool useGroups;
        /// <summary>
        /// Per layer, the ids of the groups that occur at least twice in that layer, in the order
        /// TLE.Z leaves them; null for layers with none.
        /// </summary>
        private int[][] layerGroups;
        /// <summary>
        /// Per node index, the group id when the node's group repeats in its own layer, otherwise
        /// int.MinValue.
        /// </summary>
        private int[] nodeGroups;
        /// <summary>
        /// Comparer for the AE lists of nodes, applied through BS; it is MNE, which orders by
        /// target position first, when target ranks exist.
        /// </summary>
        internal System.Collections.IComparer QS;
        /// <summary>
        /// Comparer for the IE lists of nodes, applied through XE; it is QNE, which orders by
        /// source position first, when source ranks exist.
        /// </summary>
        internal System.Collections.IComparer MS;
        private System.Collections.IComparer outEdgeComparer;
        private System.Collections.IComparer inEdgeComparer;
        /// <summary>
        /// Checked in IZ and WZ; when its O() is true, WZ skips its sweeps and IZ sets the time
        /// limit to zero.
        /// </summary>
        private QX abortHandler;
        internal int US;
        /// <summary>
        /// Four counters indexed by side code plus 2, so -2 maps to slot 0 and 1 to slot 3;
        /// CountPortNodeCrossings resets and fills them per node.
        /// </summary>
        internal readonly int[] YS;
        /// <summary>
        /// Milliseconds allowed for one IZ run, compared against the time elapsed since UZ began.
        /// </summary>
        private long timeLimit = 1000L;
        /// <summary>
        /// Enables the neighbour swaps of SQ inside XZ and BQ and the TransposeAll pass after each
        /// sweep.
        /// </summary>
        private bool transpose = true;
        /// <summary>
        /// Number of restart rounds IZ may run after the first ordering.
        /// </summary>
        private int maxRounds = 40;

        public UNE()
        {
            YS = new int[4];
        }

        /// <summary> An object usable as data provider key for the node groups. </summary>
        public static readonly object VS = "y.layout.hierarchic.ClassicLayerSequencer.GROUP_KEY";

        /// <summary>Whether neighbouring nodes are swapped after each sweep. </summary>
        public virtual bool ZZ
        {
            get
            {
                return transpose;
            }
            set
            {
                transpose = value;
            }
        }

        /// <summary>The policy used to compute the node keys during a sweep. </summary>
        public virtual BPE QZ
        {
            get
            {
                return (BPE) positionPolicy;
            }
            set
            {
                // The value is stored as sbyte; XZ and BQ compare it with 0 and 1 to pick the key
                // computation.
                positionPolicy = (sbyte) value;
            }
        }

        /// <summary>Whether chains of nodes with one incoming and one outgoing edge are aligned after the sweeps. </summary>
        public virtual bool MZ
        {
            get
            {
                return improveChains;
            }
            set
            {
                improveChains = value;
            }
        }

        /// <summary>The time limit in milliseconds. </summary>
        public virtual long GA
        {
            get
            {
                return timeLimit;
            }
            set
            {
                timeLimit = value;
            }
        }

        /// <summary>Returns the number of crossings of the last computed ordering. </summary>
        public virtual int DZ
        {
            get
            {
                return crossingCount;
            }
        }

        /// <summary>Copies the settings of another instance. </summary>
        public virtual void JZ(FNE instance)
        {
            // Settings are copied only from another UNE; any other FNE leaves this instance
            // unchanged.
            if (instance is UNE)
            {
                UNE l = (UNE) instance;
                MZ = l.MZ;
                ZZ = l.ZZ;
                CQ = l.CQ;
                GA = l.GA;
                QZ = l.QZ;
                MZ = l.MZ;
            }
        }

        /// <summary>Computes the node order of all layers. </summary>
        public virtual VSE[] IZ(FZE graph, IEE layering, int layerCount)
        {
            // UZ must come first: it records the start time and allocates every array and comparer
            // that the later steps use.
            UZ(graph, layering, layerCount);
            US = 0;
            // The first ordering is built without random keys, in the edge order that UZ set.
            OZ(false);
            // HZ has to run before WZ, because WZ begins with SortByGroups, which reads
            // layerGroups and nodeGroups.
            HZ();
            int bestcrossings = WZ();
            // Restarts are tried only when the first result still has crossings and time is left;
            // otherwise the first result stands.
            if (WithinTimeLimit() && bestcrossings > 0)
            {
                // When the handler reports true, the time limit becomes zero, so WithinTimeLimit
                // fails as soon as any time has passed and the loop below ends early; the zero
                // stays in the field after this run.
                if (abortHandler.O())
                {
                    timeLimit = 0L;
                }
                // tmp keeps the best positions of all rounds; it starts as the result of the first
                // WZ, so rounds that never improve leave that result in place.
                int[] tmp = CopyPositions();
                for (int j = 0; j < maxRounds && bestcrossings > 0 && WithinTimeLimit(); j++)
                {
                    // Rounds alternate in pairs: j & 3 is 0 or 1 for j = 0, 1, 4, 5, which rebuild
                    // the layers by a randomized traversal, and 2 or 3 for j = 2, 3, 6, 7, which
                    // keep the layers and sort each one by fresh random keys.
                    if ((j & 3) < 2)
                    {
                        OZ(true);
                    }
                    else
                    {
                        // Every key slot, including the extra one, gets a new random value;
                        // SortLayer then renumbers es to match the new order.
                        for (int i = 0; i < nodeKeys.Length; i++)
                        {
                            nodeKeys[i] = random.R();
                        }
                        for (int i = 0; i < BE.Length; i++)
                        {
                            SortLayer(BE[i], keyComparer);
                        }
                    }

                    // WZ improves this start and returns its best count; the round replaces tmp
                    // only when it beats the best so far.
                    int newcrossings = WZ();
                    if (newcrossings < bestcrossings)
                    {
                        StorePositions(tmp);
                        bestcrossings = newcrossings;
                    }
                }
                // es is set back to the best round and ApplyPositions reorders the layer lists to
                // match, since the last round may have left a worse order in both.
                RestorePositions(tmp);
                ApplyPositions();
            }

            // crossingCount is set even when no restart ran.
            crossingCount = bestcrossings;
            // YZ clears the working state, so the returned array is the only result kept.
            return YZ();
        }

        /// <summary>Determines the node groups that occur more than once in a layer. </summary>
        internal virtual void HZ()
        {
            // Without groups the group arrays are left as they are; every caller of the group
            // helpers checks useGroups before using them.
            if (!useGroups)
            {
                return;
            }

            // nodeGroups is indexed by node.U, so node indices must lie below ez.BS.
            nodeGroups = new int[ez.BS];
            layerGroups = new int[BE.Length][];
            for (int l = 0; l < BE.Length; l++)
            {
                // Per layer, an id goes into repeated when seen.M returns false for it, so
                // repeated ends up with the ids met more than once in this layer.
                QVC seen = new IAC();
                QVC repeated = new IAC();
                for (REE nodes = BE[l].OS(); nodes.O; nodes.G())
                {
                    object group = GetGroup(nodes.RE);
                    // Nodes whose group value is not IConvertible, a null value included, are
                    // skipped here and in the second pass, so their nodeGroups entry stays at the
                    // array default of 0 rather than int.MinValue.
                    if (!(group is System.IConvertible))
                    {
                        continue;
                    }
                    object id = MAC.P((System.IConvertible) group);
                    if (!seen.M(id))
                    {
                        repeated.M(id);
                    }
                }
                // Layers without a repeated id keep a null entry, which SortGroups treats as
                // nothing to do.
                if (repeated.Count > 0)
                {
                    // The repeated ids are copied into a list, passed to TLE.Z with a null
                    // comparer, and stored as ints; JVC.S later looks ids up in this array.
                    DBE sorted = new IES((DES) repeated);
                    TLE.Z(sorted, (System.Collections.IComparer) null);
                    layerGroups[l] = new int[sorted.Count];
                    for (int i = 0; i < sorted.Count; i++)
                    {
                        layerGroups[l][i] = MAC.P((System.IConvertible) sorted.NS(i));
                    }
                }
            }

            // The second pass needs the complete per-layer lists, so it runs only after every
            // layer has been scanned.
            for (int l = 0; l < BE.Length; l++)
            {
                for (REE nodes = BE[l].OS(); nodes.O; nodes.G())
                {
                    KSE node = nodes.RE;
                    object group = GetGroup(node);
                    if (!(group is System.IConvertible))
                    {
                        continue;
                    }
                    // A node keeps its group id only when that id is found in its own layer's
                    // list, that is, when JVC.S returns at least 0. Example: a group with two
                    // nodes in layer 3 and one in layer 4 gives its id to the two, and
                    // int.MinValue to the single one, which InGroup then never matches.
                    if (layerGroups[l] != null && JVC.S(layerGroups[l], MAC.P((System.IConvertible) group)) >= 0)
                    {
                        nodeGroups[node.U] = MAC.P((System.IConvertible) group);
                    }
                    else
                    {
                        nodeGroups[node.U] = int.MinValue;
                    }
                }
            }
        }

        /// <summary>Reads the port constraints of the edges and ranks strong constraints per side. </summary>
        private void InitPortConstraints()
        {
            // All four arrays are cleared first, so a previous run's constraints never carry into
            // this one and the null checks elsewhere select the constraint-free paths.
            QE = null;
            ZE = null;
            FS = null;
            ME = null;
            OBE sourceConstraints = ez.RE(VHE.S);
            OBE targetConstraints = ez.RE(VHE.P);
            // Without any constraint data the method ends with all four arrays null.
            if (sourceConstraints == null && targetConstraints == null)
            {
                return;
            }

            // One buffer sized by the edge count is shared by all RankEdges calls; each call uses
            // only its first count entries.
            ABE[] buffer = new ABE[ez.ES];
            // Four sets, one per side code, collect those edges of one node that have a strong
            // constraint; they are cleared for each node.
            IES side1 = new IES(31);
            IES sideMinus1 = new IES(31);
            IES side0 = new IES(31);
            IES sideMinus2 = new IES(31);
            // The port comparers are created whenever some constraint data exists, but GZ uses
            // them only when both ZE and QE are present.
            inEdgePortComparer = new UNE.JNE(this);
            outEdgePortComparer = new UNE.DNE(this);

            if (sourceConstraints != null)
            {
                // HNE with secondary true compares the S coordinate of the source port (ez.DN),
                // and with false the P coordinate.
                System.Collections.IComparer bySecondary = new UNE.HNE(this, true, true);
                System.Collections.IComparer byPrimary = new UNE.HNE(this, true, false);
                // ZE and ME are indexed by edge.U; edges without a strong constraint keep rank 0.
                ZE = new int[ez.SS];
                ME = new int[ez.SS];
                for (REE nodes = ez.IS(); nodes.O; nodes.G())
                {
                    KSE node = nodes.RE;
                    side1.Clear();
                    sideMinus1.Clear();
                    side0.Clear();
                    sideMinus2.Clear();
                    // Every AE edge gets a side code, but only constraints whose D flag is set go
                    // into a side set and receive a rank.
                    for (ABE edge = node.AE; edge != null; edge = edge.SE)
                    {
                        RHE constraint = (RHE) sourceConstraints.Q(edge);
                        int side = SideOf(constraint, true);
                        ZE[edge.U] = side;
                        if (constraint != null && constraint.D)
                        {
                            AddToSide(side, edge, side1, sideMinus1, side0, sideMinus2);
                        }
                    }
                    // Sides 1 and -1 are ranked by P and sides 0 and -2 by S. The descending flags
                    // differ per side: at the source only sides -1 and 0 walk the sorted buffer
                    // backwards, at the target only sides 1 and 0 do.
                    RankEdges(buffer, side1, byPrimary, ME, true, false, false);
                    RankEdges(buffer, sideMinus1, byPrimary, ME, true, false, true);
                    RankEdges(buffer, side0, bySecondary, ME, true, true, true);
                    RankEdges(buffer, sideMinus2, bySecondary, ME, true, true, false);
                }
            }

            if (targetConstraints != null)
            {
                // Same comparers for the target end; they read ez.JN instead of ez.DN.
                System.Collections.IComparer bySecondary = new UNE.HNE(this, false, true);
                System.Collections.IComparer byPrimary = new UNE.HNE(this, false, false);
                QE = new int[ez.SS];
                FS = new int[ez.SS];
                for (REE nodes = ez.IS(); nodes.O; nodes.G())
                {
                    KSE node = nodes.RE;
                    side1.Clear();
                    sideMinus1.Clear();
                    side0.Clear();
                    sideMinus2.Clear();
                    // The target pass walks each node's IE list, so every edge is visited once at
                    // each of its ends.
                    for (ABE edge = node.IE; edge != null; edge = edge.CE)
                    {
                        RHE constraint = (RHE) targetConstraints.Q(edge);
                        int side = SideOf(constraint, false);
                        QE[edge.U] = side;
                        if (constraint != null && constraint.D)
                        {
                            AddToSide(side, edge, side1, sideMinus1, side0, sideMinus2);
                        }
                    }
                    RankEdges(buffer, side1, byPrimary, FS, false, false, true);
                    RankEdges(buffer, sideMinus1, byPrimary, FS, false, false, false);
                    RankEdges(buffer, side0, bySecondary, FS, false, true, true);
                    RankEdges(buffer, sideMinus2, bySecondary, FS, false, true, false);
                }
            }
        }

        /// <summary>
        /// Maps a constraint to a side code by checking O, then G, then H at the source or U at the
        /// target; the first set flag wins, so a constraint with both O and G yields 1. No
        /// constraint, or none of these flags, yields 0.
        /// </summary>
        private static int SideOf(RHE constraint, bool atSource)
        {
            if (constraint == null)
            {
                return 0;
            }
            if (constraint.O)
            {
                return 1;
            }
            if (constraint.G)
            {
                return -1;
            }
            if (atSource ? constraint.H : constraint.U)
            {
                return -2;
            }
            return 0;
        }

        /// <summary>
        /// Any code other than 1, -1 and -2 lands in side0, so a 0 from SideOf and any other value
        /// are treated alike.
        /// </summary>
        private static void AddToSide(int side, ABE edge, IES side1, IES sideMinus1, IES side0, IES sideMinus2)
        {
            if (side == 1)
            {
                side1.M(edge);
            }
            else if (side == -1)
            {
                sideMinus1.M(edge);
            }
            else if (side == -2)
            {
                sideMinus2.M(edge);
            }
            else
            {
                side0.M(edge);
            }
        }

        /// <summary>Assigns ascending ranks to distinct port coordinates of the given edges. </summary>
        private void RankEdges(ABE[] buffer, IES edges, System.Collections.IComparer comparer, int[] ranks, bool atSource, bool secondary, bool descending)
        {
            // An empty side leaves the ranks of its edges untouched.
            int count = edges.get_Count();
            if (count <= 0)
            {
                return;
            }
            // The set is copied into the front of the shared buffer, and only that range is handed
            // to TLE.Z with the side's comparer.
            edges.GE((System.Array) buffer);
            TLE.Z((System.Array) buffer, 0, count, comparer);
            int rank = 0;
            // last starts at double.MinValue, so the first edge walked gets rank 1. Equal port
            // coordinates share a rank and each new coordinate raises it by one: walked keys 2.0,
            // 2.0, 5.0 give ranks 1, 1, 2.
            double last = double.MinValue;
            for (int i = 0; i < count; i++)
            {
                // With descending set, the sorted range is walked from its end, which reverses the
                // rank order.
                ABE edge = buffer[descending ? count - 1 - i : i];
                double key;
                if (atSource)
                {
                    // The coordinate used for the rank is the one the comparer sorted by: S when
                    // secondary, P otherwise, at the source or the target port.
                    key = secondary ? ez.DN(edge).S : ez.DN(edge).P;
                }
                else
                {
                    key = secondary ? ez.JN(edge).S : ez.JN(edge).P;
                }
                if (key != last)
                {
                    last = key;
                    rank++;
                }
                ranks[edge.U] = rank;
            }
        }

        /// <summary>Prepares all data structures for the given graph. </summary>
        internal virtual void UZ(FZE graph, IEE layering, int layerCount)
        {
            // The time limit counts from here, so setup and every later sweep share it.
            startTime = MAC.T();
            ez = graph;
            layerer = layering;
            upperOpen = new MBE();
            lowerOpen = new MBE();
            // W keeps the layer count; BE gets one empty list per layer, which OZ fills later.
            W = layerCount;
            keyComparer = new UNE.KeyComparer(this);
            // The random source is recreated with the same seed at every run.
            random = new JJC(666L);
            BE = new VSE[layerCount];
            for (int i = 0; i < BE.Length; i++)
            {
                BE[i] = new VSE();
            }

            // es, nodeBuffer and pendingCells are indexed by node.U and sized by ez.BS; nodeKeys
            // has one slot more.
            es = new int[ez.BS];
            nodeBuffer = new KSE[ez.BS];
            nodeKeys = new float[ez.BS + 1];
            int maxDegree = 0;
            for (REE nodes = ez.IS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                // FE and VE are the per-node counts that BarycenterPosition uses as predecessor
                // and successor degrees; their maximum sizes positionBuffer below.
                maxDegree = System.Math.Max(maxDegree, System.Math.Max(node.FE, node.VE));
            }

            edgeCells = new QEE[ez.ES];
            MBE cellFactory = new MBE();
            // Each edge gets its own cell from cellFactory, with K set to null, which
            // CountPortNodeCrossings reads as an edge that is not open; the cells are stored by
            // edge.U.
            for (YBE edges = ez.ZS(); edges.O; edges.G())
            {
                ABE edge = edges.PE;
                QEE cell = cellFactory.V(edge);
                cell.K = null;
                edgeCells[edge.U] = cell;
                cellFactory.BE();
            }

            positionBuffer = new float[maxDegree + 2];
            pendingCells = new QEE[ez.BS];
            // These WFS comparers are built on es, so they see the positions that are current at
            // each sort.
            outEdgeComparer = new WFS(es, 3);
            inEdgeComparer = new WFS(es, 4);
            // useGroups is overwritten here from whether the graph has a provider under VS, so a
            // value set through CQ before IZ does not persist.
            useGroups = ez.RE(VS) != null;
            // Edge lists are ordered once before the port data is read; the first comparer goes to
            // the in-edges and the second to the out-edges, matching the order SortEdgesByPosition
            // uses.
            ez.DS(inEdgeComparer, outEdgeComparer);
            // Must precede the comparer choice below, which depends on whether ME and FS were
            // created.
            InitPortConstraints();
            // With source ranks, the in-edge lists use QNE, which breaks position ties by side
            // code and rank; otherwise they use a plain WFS comparer on es.
            if (ME != null)
            {
                this.MS = new UNE.QNE(this);
            }
            else
            {
                this.MS = new WFS(es, 1);
            }
            if (FS != null)
            {
                QS = new UNE.MNE(this);
            }
            else
            {
                QS = new WFS(es, 0);
            }
            // The abort handler is looked up for this graph at every run.
            abortHandler = QX.EE(ez);
        }

        /// <summary>Releases all data structures and returns the ordered layers. </summary>
        internal virtual VSE[] YZ()
        {
            // References are dropped, and BE and ez become null, so any ordering method called
            // before the next UZ would fail on null.
            layerer = null;
            pendingCells = null;
            nodeBuffer = null;
            nodeKeys = null;
            positionBuffer = null;
            keyComparer = null;
            this.MS = null;
            QS = null;
            ez = null;
            VSE[] layers = BE;
            BE = null;
            nodeGroups = null;
            upperOpen = null;
            lowerOpen = null;
            inEdgePortComparer = null;
            outEdgePortComparer = null;
            return layers;
        }

        private bool WithinTimeLimit()
        {
            // The check is strict: with a limit of 1000, an elapsed 1000 still passes and 1001
            // fails; with a limit of 0, only an elapsed time of 0 passes.
            long elapsed = MAC.T() - startTime;
            if (elapsed > timeLimit)
            {
                return false;
            }
            return true;
        }

        /// <summary>Assigns random keys to all nodes and orders the edges by them. </summary>
        private void RandomizeOrder()
        {
            // Each node gets a random key from random.L(); the edge lists are then reordered by
            // the keys of their source and target nodes, which changes the order in which OZ's
            // traversal meets neighbours.
            for (REE nodes = ez.IS(); nodes.O; nodes.G())
            {
                nodeKeys[nodes.RE.U] = random.L();
            }
            ez.DS(new UNE.SourceKeyComparer(this), new UNE.TargetKeyComparer(this));
        }

        /// <summary>Fills the layers by a traversal starting at a node of the lowest layer. </summary>
        internal virtual void OZ(bool randomize)
        {
            // Layers are emptied first, because LayerCollector only adds nodes.
            for (int l = 0; l < BE.Length; l++)
            {
                BE[l].Clear();
            }
            if (randomize)
            {
                // In randomized rounds the edge lists get a random order and es is reset through
                // JVC.P. Only the out-edge lists are then sorted again with outEdgeComparer, since
                // null is passed for the in-edges.
                RandomizeOrder();
                JVC.P(es, 0);
                ez.DS((System.Collections.IComparer) null, outEdgeComparer);
            }

            // The traversal starts at the node with the smallest layer index, beginning from
            // ez.TS; the scan stops at the first layer-0 node it finds. Example: TS in layer 2, a
            // later node in layer 1, then one in layer 0: the start becomes the layer-0 node and
            // the scan ends.
            KSE start = ez.TS;
            for (REE nodes = ez.IS(); nodes.O; nodes.G())
            {
                if (layerer.J(start) > layerer.J(nodes.RE))
                {
                    start = nodes.RE;
                    if (layerer.J(start) == 0)
                    {
                        break;
                    }
                }
            }

            // LayerCollector's BE callback puts every node it receives into the list of its layer,
            // so the traversal order becomes the initial order inside each layer.
            UX collector = new UNE.LayerCollector(this);
            collector.SE = false;
            collector.CE = true;
            collector.NE((zaldaNia.jalsaTro.Algorithms.Graph) ez, start);
            // Positions are renumbered from the new list order, since es may be stale or reset.
            InitPositions();
        }

        /// <summary>
        /// Orders all in-edge lists with MS and all out-edge lists with QS, so each list runs by
        /// the position of its other end, which the counters walk in step with the layers.
        /// </summary>
        private void SortEdgesByPosition()
        {
            ez.DS(this.MS, QS);
        }

        /// <summary>Counts the crossings of the current ordering. </summary>
        internal virtual int GZ()
        {
            // With constraints at both ends, the port-aware counter replaces the whole count
            // below.
            if (ZE != null && QE != null)
            {
                return CountPortCrossings();
            }

            // The layer-pair count walks edge lists in position order, so they are sorted first.
            SortEdgesByPosition();
            int crossings = 0;
            // Crossings between edges of adjacent layers, summed over each pair from the top.
            for (int i = 1; i < BE.Length; i++)
            {
                crossings += CountLayerCrossings(BE[i - 1], BE[i]);
            }

            // Adds crossings among one node's own edges that the port sides force, walking each
            // list in its sorted order. At the source, an edge with code 0 crosses every earlier
            // code-1 edge, and a code -1 or -2 edge crosses every earlier 0 or 1 edge. Example:
            // codes 1, 0, -1 in order add 1 and then 2, giving 3. Edges with -1 or -2 are not
            // counted, so they never add to each other.
            int portCrossings = 0;
            for (REE nodes = ez.IS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                if (ZE != null)
                {
                    int side1 = 0;
                    int side0 = 0;
                    for (ABE edge = node.AE; edge != null; edge = edge.SE)
                    {
                        switch (ZE[edge.U])
                        {
                            case 0:
                                side0++;
                                portCrossings += side1;
                                break;
                            case -2:
                            case -1:
                                portCrossings += side0 + side1;
                                break;
                            case 1:
                                side1++;
                                break;
                        }
                    }
                }
                // The target end uses the same scoring on each IE list, with the QE codes.
                if (QE != null)
                {
                    int side1 = 0;
                    int side0 = 0;
                    for (ABE edge = node.IE; edge != null; edge = edge.CE)
                    {
                        switch (QE[edge.U])
                        {
                            case 1:
                                side1++;
                                break;
                            case 0:
                                side0++;
                                portCrossings += side1;
                                break;
                            case -2:
                            case -1:
                                portCrossings += side0 + side1;
                                break;
                        }
                    }
                }
            }
            return crossings + portCrossings;
        }

        /// <summary>Counts the crossings between two consecutive layers. </summary>
        private int CountLayerCrossings(MBE upperLayer, MBE lowerLayer)
        {
            // The two layers are walked in step, one upper and one lower node per turn, upper
            // first. That order is why an upper node opens edges to targets at positions equal to
            // or right of its own, while a lower node opens only edges to sources strictly further
            // right.
            QEE upperCell = upperLayer.LE;
            QEE lowerCell = lowerLayer.LE;
            upperOpen.Clear();
            lowerOpen.Clear();
            int crossings = 0;
            while (upperCell != null && lowerCell != null)
            {
                crossings += CountNodeCrossings((KSE) upperCell.K, upperOpen, lowerOpen, true);
                crossings += CountNodeCrossings((KSE) lowerCell.K, lowerOpen, upperOpen, false);
                upperCell = upperCell.T();
                lowerCell = lowerCell.T();
            }
            // Once one layer runs out, the rest of the other is processed alone so that its
            // remaining open cells are closed.
            while (upperCell != null)
            {
                crossings += CountNodeCrossings((KSE) upperCell.K, upperOpen, lowerOpen, true);
                upperCell = upperCell.T();
            }
            while (lowerCell != null)
            {
                crossings += CountNodeCrossings((KSE) lowerCell.K, lowerOpen, upperOpen, false);
                lowerCell = lowerCell.T();
            }
            return crossings;
        }

        /// <summary>
        /// Closes the open cells that wait for this node and opens cells for its neighbours not yet
        /// visited. The walk over its own open list stops after the last cell stored for the node.
        /// Each of the node's cells adds the count of other cells passed before it, and each
        /// removed cell also adds the size of the other list. Example: cells x, n, y, n with three
        /// cells in the other list give crossings 1 + 2 = 3, removed 2, result 2 * 3 + 3 = 9.
        /// </summary>
        private int CountNodeCrossings(KSE node, MBE own, MBE other, bool upper)
        {
            int removed = 0;
            int passed = 0;
            int crossings = 0;
            int index = node.U;
            int position = es[index];
            // pendingCells holds the last cell recorded for this node, so the walk ends right
            // after it; the entry is then cleared.
            if (pendingCells[index] != null)
            {
                QEE end = pendingCells[index].T();
                for (QEE cell = own.LE; cell != end; cell = cell.T())
                {
                    if (cell.K != node)
                    {
                        passed++;
                    }
                    else
                    {
                        removed++;
                        crossings += passed;
                        own.ME(cell);
                    }
                }
                pendingCells[index] = null;
            }

            // The closing count is taken before this node opens new cells, so its own new edges
            // are not counted against it.
            int result = removed * other.Count + crossings;
            if (upper)
            {
                for (ABE edge = node.AE; edge != null; edge = edge.SE)
                {
                    KSE target = edge.G;
                    int t = target.U;
                    // Targets at a position equal to or right of this node are not yet visited in
                    // the lower layer, so their cells go into the other open list, and
                    // pendingCells keeps the latest one per target.
                    if (es[t] >= position)
                    {
                        pendingCells[t] = other.I(target);
                    }
                }
            }
            else
            {
                for (ABE edge = node.IE; edge != null; edge = edge.CE)
                {
                    KSE source = edge.O;
                    int s = source.U;
                    // Sources strictly right of this node are not yet visited in the upper layer;
                    // the one at the same position was already handled in this turn.
                    if (es[s] > position)
                    {
                        pendingCells[s] = other.I(source);
                    }
                }
            }
            return result;
        }

        /// <summary>Counts the crossings when port constraints at both edge ends are present. </summary>
        private int CountPortCrossings()
        {
            // Edge lists are sorted with the port comparers, which order by side code and rank at
            // one end before positions.
            ez.DS(inEdgePortComparer, outEdgePortComparer);
            int crossings = 0;
            // Layer pairs are counted from the bottom pair upwards.
            for (int j = BE.Length - 1; j > 0; j--)
            {
                crossings += CountPortLayerCrossings(BE[j - 1], BE[j]);
            }
            return crossings;
        }

        private int CountPortLayerCrossings(MBE upperLayer, MBE lowerLayer)
        {
            QEE upperCell = upperLayer.LE;
            QEE lowerCell = lowerLayer.LE;
            upperOpen.Clear();
            lowerOpen.Clear();
            int crossings = 0;
            while (upperCell != null && lowerCell != null)
            {
                crossings += CountPortNodeCrossings((KSE) upperCell.K, upperOpen, lowerOpen, true);
                crossings += CountPortNodeCrossings((KSE) lowerCell.K, lowerOpen, upperOpen, false);
                upperCell = upperCell.T();
                lowerCell = lowerCell.T();
            }
            while (upperCell != null)
            {
                crossings += CountPortNodeCrossings((KSE) upperCell.K, upperOpen, lowerOpen, true);
                upperCell = upperCell.T();
            }
            while (lowerCell != null)
            {
                crossings += CountPortNodeCrossings((KSE) lowerCell.K, lowerOpen, upperOpen, false);
                lowerCell = lowerCell.T();
            }
            return crossings;
        }

        /// <summary>
        /// Counts crossings per edge rather than per node: the edge's cell from edgeCells is opened
        /// in the other list when the edge is first met, and closed in its own list when it is met
        /// from the other end. YS counts, by side code, the edges this node opened, so an edge
        /// closed here is not charged for those opened at this node with the same code.
        /// </summary>
        private int CountPortNodeCrossings(KSE node, MBE own, MBE other, bool upper)
        {
            int position = es[node.U];
            // The chained assignment zeroes all four counters and this node's result.
            int crossings = YS[0] = YS[1] = YS[2] = YS[3] = 0;
            if (upper)
            {
                for (ABE edge = node.AE; edge != null; edge = edge.SE)
                {
                    int index = edge.U;
                    QEE cell = edgeCells[index];
                    // K null means the edge is not open yet: it is added to the other list, tagged
                    // with the edge, and counted under its source side code.
                    if (cell.K == null)
                    {
                        other.Z(cell);
                        cell.K = edge;
                        YS[ZE[index] + 2]++;
                    }
                    else
                    {
                        // Otherwise the edge closes here: its cell leaves the own list and K
                        // returns to null, ready for the next count.
                        own.ME(cell);
                        cell.K = null;
                        // An edge with a strong rank is charged for each cell ahead of it in its
                        // list and for every edge open in the other list.
                        if (ME[index] > 0)
                        {
                            for (QEE prev = cell; prev.R() != null; prev = prev.R())
                            {
                                crossings++;
                            }
                            crossings += other.Count;
                        }
                        else
                        {
                            // Without a rank, only the edges ahead of it whose source lies right
                            // of this node, or whose side code is larger, count, plus the other
                            // list minus the edges this node opened on the same side.
                            int side = ZE[index];
                            for (QEE prev = cell.R(); prev != null; prev = prev.R())
                            {
                                ABE prevEdge = (ABE) prev.K;
                                if (es[prevEdge.O.U] > position || ZE[prevEdge.U] > side)
                                {
                                    crossings++;
                                }
                            }
                            // The range test keeps side + 2 inside the four slots of YS.
                            if (side >= -2 && side <= 1)
                            {
                                crossings += other.Count - YS[side + 2];
                            }
                        }
                    }
                }
            }
            else
            {
                // The lower-layer branch mirrors the upper one, with IE lists, QE side codes, FS
                // ranks, and target positions in place of source positions.
                for (ABE edge = node.IE; edge != null; edge = edge.CE)
                {
                    int index = edge.U;
                    QEE cell = edgeCells[index];
                    if (cell.K == null)
                    {
                        other.Z(cell);
                        cell.K = edge;
                        YS[QE[index] + 2]++;
                    }
                    else
                    {
                        own.ME(cell);
                        cell.K = null;
                        if (FS[index] > 0)
                        {
                            for (QEE prev = cell; prev.R() != null; prev = prev.R())
                            {
                                crossings++;
                            }
                            crossings += other.Count;
                        }
                        else
                        {
                            int side = QE[index];
                            for (QEE prev = cell.R(); prev != null; prev = prev.R())
                            {
                                ABE prevEdge = (ABE) prev.K;
                                if (es[prevEdge.G.U] > position || QE[prevEdge.U] > side)
                                {
                                    crossings++;
                                }
                            }
                            if (side >= -2 && side <= 1)
                            {
                                crossings += other.Count - YS[side + 2];
                            }
                        }
                    }
                }
            }
            return crossings;
        }

        /// <summary>Improves the ordering with alternating sweeps and keeps the best result. </summary>
        internal virtual int WZ()
        {
            // Group members are gathered before the first count, so the starting order already
            // respects the groups.
            if (useGroups)
            {
                SortByGroups();
            }

            // best and bestcrossings describe the order as it stands on entry.
            int[] best = CopyPositions();
            int bestcrossings = GZ();
            bool downward = true;
            int failures = 0;
            // When the abort handler reports true, the entry order is returned unchanged with its
            // count.
            if (abortHandler.O())
            {
                return bestcrossings;
            }

            // failures is never reset, so the loop ends after the fourth sweep that does not
            // improve, even when improving sweeps occur between them; it also ends at zero
            // crossings or when time runs out.
            while (failures < 4 && WithinTimeLimit() && bestcrossings > 0)
            {
                // Each sweep changes es and the layers; only a strictly better result is copied
                // into best.
                int newcrossings = Sweep(downward);
                if (newcrossings < bestcrossings)
                {
                    StorePositions(best);
                    bestcrossings = newcrossings;
                }
                else
                {
                    failures++;
                }
                // The direction flips after every sweep, improving or not.
                downward = !downward;
            }
            // The last sweep may be worse than best, so es is restored and the layers are
            // reordered to match.
            RestorePositions(best);
            ApplyPositions();

            // Chain rounds repeat while each round lowers the count; the round that does not is
            // discarded by the restore below.
            if (improveChains && bestcrossings > 0)
            {
                bool improved = true;
                while (improved && bestcrossings > 0)
                {
                    // Outgoing chains are aligned before incoming ones in every round, and the
                    // count is taken only after both.
                    AlignOutgoingChains();
                    AlignIncomingChains();
                    int newcrossings = GZ();
                    if (newcrossings < bestcrossings)
                    {
                        StorePositions(best);
                        bestcrossings = newcrossings;
                    }
                    else
                    {
                        improved = false;
                    }
                }
                RestorePositions(best);
                ApplyPositions();
            }
            return bestcrossings;
        }

        /// <summary>Places the nodes of chains that start at a common node in the position of their end. </summary>
        private void AlignOutgoingChains()
        {
            // owners maps each edge of a chain to the node the chain leaves; chains are runs of
            // nodes whose FE and VE are both 1. saved holds the positions before any change, and
            // every new position is copied from it, so one move never feeds another.
            XBE owners = CollectOutgoingChains();
            int[] saved = CopyPositions();
            // levels is indexed by owner node and gets one list per layer distance below the
            // owner.
            MBE[][] levels = new MBE[ez.BS][];

            // Scanning from the highest layer index down to 0, the first chain node seen for an
            // owner is the farthest from it, so its distance plus one sizes that owner's levels
            // array, with the extra slot for the edge that leaves the chain.
            for (int l = BE.Length - 1; l >= 0; l--)
            {
                for (JU nodes = BE[l].JE(); nodes.O; nodes.G())
                {
                    KSE node = (KSE) nodes.SE;
                    if (node.FE != 1 || node.VE != 1)
                    {
                        continue;
                    }
                    // Chain nodes whose group repeats in their layer are left out of alignment.
                    if (useGroups && nodeGroups[node.U] != int.MinValue)
                    {
                        continue;
                    }
                    KSE owner = (KSE) owners.Q(node.AE);
                    if (owner == null || levels[owner.U] != null)
                    {
                        continue;
                    }
                    MBE[] chain = levels[owner.U] = new MBE[LayerDistance(node, owner) + 1];
                    for (int k = chain.Length - 1; k >= 0; k--)
                    {
                        chain[k] = new MBE();
                    }
                }
            }

            // Scanning from layer 0 to the last, each chain node adds its in-edge to the level
            // list for its distance minus one, and other nodes add each in-edge that owners maps,
            // which are the edges ending a chain. Level k thus collects the edges entering layer
            // J(owner) + k + 1, in layer order.
            for (int l = 0; l < BE.Length; l++)
            {
                for (JU nodes = BE[l].JE(); nodes.O; nodes.G())
                {
                    KSE node = (KSE) nodes.SE;
                    if (node.FE == 1 && node.VE == 1)
                    {
                        KSE owner = (KSE) owners.Q(node.AE);
                        if (owner != null)
                        {
                            levels[owner.U][LayerDistance(node, owner) - 1].I(node.IE);
                        }
                    }
                    else
                    {
                        for (ABE edge = node.IE; edge != null; edge = edge.CE)
                        {
                            KSE owner = (KSE) owners.Q(edge);
                            if (owner != null)
                            {
                                levels[owner.U][LayerDistance(node, owner) - 1].I(edge);
                            }
                        }
                    }
                }
            }

            // Only owner nodes have a levels array; each of them processes its chains until the
            // level-0 list is empty.
            for (REE nodes = ez.IS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                if (levels[node.U] == null)
                {
                    continue;
                }
                for (ABE edge = node.AE; edge != null; edge = edge.SE)
                {
                    KSE owner = (KSE) owners.Q(edge);
                    if (owner == null)
                    {
                        continue;
                    }
                    MBE[] chain = levels[owner.U];
                    // Starting from the level-0 list, the walk follows chain[level].W down while
                    // the target is still a chain node, which finds the level of the edge that
                    // ends the chain.
                    while (chain[0].Count > 0)
                    {
                        int level = 0;
                        ABE current = (ABE) chain[level].W;
                        KSE target = current.G;
                        while (target.FE == 1 && target.VE == 1)
                        {
                            level++;
                            current = (ABE) chain[level].W;
                            target = current.G;
                        }
                        chain[level].BE();
                        level--;
                        // From there it walks back up: each chain node gets the saved position of
                        // the target of the edge returned by chain[level].BE() when the two saved
                        // positions differ, and chainNode then moves to the source of its own IE
                        // edge.
                        KSE chainNode = current.O;
                        current = (ABE) chain[level].BE();
                        target = current.G;
                        while (level >= 0)
                        {
                            if (saved[chainNode.U] != saved[target.U])
                            {
                                es[chainNode.U] = saved[target.U];
                            }
                            chainNode = chainNode.IE.O;
                            level--;
                            if (level >= 0)
                            {
                                current = (ABE) chain[level].BE();
                                target = current.G;
                            }
                        }
                    }
                }
            }

            // Applies the changed positions to the layers. Positions may repeat at this point, so
            // each layer is sorted by them and renumbered.
            ApplyChainPositions(saved);
            ez.SC(owners);
        }

        /// <summary>Places the nodes of chains that end at a common node in the position of their start. </summary>
        private void AlignIncomingChains()
        {
            // Mirror of AlignOutgoingChains with directions swapped: owners maps chains to the
            // node they enter, the level lists are filled from the highest layer index down, and
            // chain nodes take the saved position of the source end of the edges taken from those
            // lists.
            XBE owners = CollectIncomingChains();
            int[] saved = CopyPositions();
            MBE[][] levels = new MBE[ez.BS][];

            // Scanning from layer 0 down the indices, the first chain node met for an owner is the
            // farthest above it, and its distance LayerDistance(owner, node) plus one sizes the
            // levels array.
            for (int l = 0; l < BE.Length; l++)
            {
                for (JU nodes = BE[l].JE(); nodes.O; nodes.G())
                {
                    KSE node = (KSE) nodes.SE;
                    if (node.FE != 1 || node.VE != 1)
                    {
                        continue;
                    }
                    if (useGroups && nodeGroups[node.U] != int.MinValue)
                    {
                        continue;
                    }
                    KSE owner = (KSE) owners.Q(node.IE);
                    if (owner == null || levels[owner.U] != null)
                    {
                        continue;
                    }
                    MBE[] chain = levels[owner.U] = new MBE[LayerDistance(owner, node) + 1];
                    for (int k = chain.Length - 1; k >= 0; k--)
                    {
                        chain[k] = new MBE();
                    }
                }
            }

            for (int l = BE.Length - 1; l >= 0; l--)
            {
                for (JU nodes = BE[l].JE(); nodes.O; nodes.G())
                {
                    KSE node = (KSE) nodes.SE;
                    if (node.FE == 1 && node.VE == 1)
                    {
                        KSE owner = (KSE) owners.Q(node.IE);
                        if (owner != null)
                        {
                            levels[owner.U][LayerDistance(owner, node) - 1].I(node.AE);
                        }
                    }
                    else
                    {
                        for (ABE edge = node.AE; edge != null; edge = edge.SE)
                        {
                            KSE owner = (KSE) owners.Q(edge);
                            if (owner != null)
                            {
                                levels[owner.U][LayerDistance(owner, node) - 1].I(edge);
                            }
                        }
                    }
                }
            }

            for (REE nodes = ez.IS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                if (levels[node.U] == null)
                {
                    continue;
                }
                for (ABE edge = node.IE; edge != null; edge = edge.CE)
                {
                    KSE owner = (KSE) owners.Q(edge);
                    if (owner == null)
                    {
                        continue;
                    }
                    MBE[] chain = levels[owner.U];
                    while (chain[0].Count > 0)
                    {
                        int level = 0;
                        ABE current = (ABE) chain[level].W;
                        KSE source = current.O;
                        while (source.FE == 1 && source.VE == 1)
                        {
                            level++;
                            current = (ABE) chain[level].W;
                            source = current.O;
                        }
                        chain[level].BE();
                        level--;
                        KSE chainNode = current.G;
                        current = (ABE) chain[level].BE();
                        source = current.O;
                        while (level >= 0)
                        {
                            if (saved[chainNode.U] != saved[source.U])
                            {
                                es[chainNode.U] = saved[source.U];
                            }
                            chainNode = chainNode.AE.G;
                            level--;
                            if (level >= 0)
                            {
                                current = (ABE) chain[level].BE();
                                source = current.O;
                            }
                        }
                    }
                }
            }

            ApplyChainPositions(saved);
        }

        /// <summary>Sorts each layer by the chain positions, breaking ties by the saved positions. </summary>
        private void ApplyChainPositions(int[] saved)
        {
            // Each key is the new position plus the saved position divided by count + 1, a
            // fraction below 1, so the new position decides first. Example: count 3, two nodes
            // moved to position 1 with saved positions 2 and 0 get keys 1.5 and 1.0, so the second
            // comes first; SortLayer then renumbers es without duplicates.
            for (int l = 0; l < BE.Length; l++)
            {
                int count = BE[l].Count;
                for (QEE tmp = BE[l].LE; tmp != null; tmp = tmp.T())
                {
                    int index = ((KSE) tmp.K).U;
                    nodeKeys[index] = es[index] + (float) saved[index] / (float) (count + 1);
                }
                SortLayer(BE[l], keyComparer);
            }
        }

        /// <summary>Returns the layer distance between two nodes. </summary>
        private int LayerDistance(KSE first, KSE second)
        {
            // Positive when first lies in a layer with a larger index: layers 5 and 2 give 3. The
            // chain code passes the farther node first.
            return layerer.J(first) - layerer.J(second);
        }

        /// <summary>Maps the edges of chains that leave a common node to that node. </summary>
        private XBE CollectOutgoingChains()
        {
            XBE owners = TJC.P((object[]) new KSE[ez.SS]);
            for (REE nodes = ez.IS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                // Only nodes with at least two AE edges can start two chains.
                if (node.VE <= 1)
                {
                    continue;
                }
                int count = 0;
                for (ABE edge = node.AE; edge != null; edge = edge.SE)
                {
                    KSE target = edge.G;
                    // A chain start is a target with exactly one FE and one VE; with groups, only
                    // targets whose group does not repeat in their layer are counted.
                    if (target.FE == 1 && target.VE == 1 && (!useGroups || nodeGroups[target.U] == int.MinValue))
                    {
                        count++;
                    }
                }
                // Fewer than two chain starts leave this node out of the map, so a single chain
                // from a node is never aligned.
                if (count <= 1)
                {
                    continue;
                }
                for (ABE edge = node.AE; edge != null; edge = edge.SE)
                {
                    ABE current = edge;
                    KSE target = current.G;
                    if (target.FE != 1 || target.VE != 1)
                    {
                        continue;
                    }
                    // Each edge along the chain maps to the node, and the loop ends at the first
                    // target that is not a chain node; the edge into it is mapped too, which marks
                    // the chain's end for AlignOutgoingChains.
                    while (target.FE == 1 && target.VE == 1)
                    {
                        owners.H(current, node);
                        current = target.AE;
                        target = current.G;
                    }
                    owners.H(current, node);
                }
            }
            return owners;
        }

        /// <summary>Maps the edges of chains that enter a common node to that node. </summary>
        private XBE CollectIncomingChains()
        {
            XBE owners = TJC.P((object[]) new KSE[ez.SS]);
            for (REE nodes = ez.IS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                // Same scan in the other direction: a node qualifies with at least two IE edges
                // whose sources start chains of nodes with one FE and one VE.
                if (node.FE <= 1)
                {
                    continue;
                }
                int count = 0;
                for (ABE edge = node.IE; edge != null; edge = edge.CE)
                {
                    KSE source = edge.O;
                    if (source.FE == 1 && source.VE == 1 && (!useGroups || nodeGroups[source.U] == int.MinValue))
                    {
                        count++;
                    }
                }
                if (count <= 1)
                {
                    continue;
                }
                for (ABE edge = node.IE; edge != null; edge = edge.CE)
                {
                    ABE current = edge;
                    KSE source = current.O;
                    if (source.FE != 1 || source.VE != 1)
                    {
                        continue;
                    }
                    // Walks upward through IE edges until a source that is not a chain node; the
                    // edge leaving that source is mapped as well.
                    while (source.FE == 1 && source.VE == 1)
                    {
                        owners.H(current, node);
                        current = source.IE;
                        source = current.O;
                    }
                    owners.H(current, node);
                }
            }
            return owners;
        }

        /// <summary>Sweeps over all layers in the given direction and returns the resulting crossings. </summary>
        private int Sweep(bool downward)
        {
            // A downward sweep orders layers 1 to the last against the layer above; an upward
            // sweep orders the second-last down to layer 0 against the layer below. So the first
            // layer is not resorted in a downward sweep, nor the last in an upward one; only
            // TransposeAll can move their nodes.
            if (downward)
            {
                for (int l = 1; l < BE.Length; l++)
                {
                    XZ(l);
                }
            }
            else
            {
                for (int l = BE.Length - 2; l >= 0; l--)
                {
                    BQ(l);
                }
            }
            // When transposition is on, every layer then gets adjacent swaps that consider both
            // neighbouring layers.
            if (transpose)
            {
                TransposeAll();
            }
            // The count is taken on this sweep's final order; WZ decides whether to keep it.
            return GZ();
        }

        /// <summary>Orders a layer according to its preceding layer. </summary>
        internal virtual void XZ(int layerIndex)
        {
            VSE previousLayer = BE[layerIndex - 1];
            VSE currentLayer = BE[layerIndex];
            int previousSize = previousLayer.Count;
            int currentSize = currentLayer.Count;
            // Each node's key comes from the positions of its predecessors in the layer above.
            for (QEE cell = currentLayer.LE; cell != null; cell = cell.T())
            {
                KSE node = (KSE) cell.K;
                int index = node.U;
                switch (positionPolicy)
                {
                    case 1:
                        nodeKeys[index] = MedianPosition(node, currentSize, false, previousSize);
                        break;
                    case 0:
                        nodeKeys[index] = BarycenterPosition(node, currentSize, false, previousSize);
                        break;
                }
                // A small term from the node's current position separates equal keys in favour of
                // the current order: with 5 nodes above, a node at position 3 gets 3 / 1000 =
                // 0.003 added.
                nodeKeys[index] += (float) es[index] / (float) (previousSize * 200);
            }
            // SortLayer also renumbers es for this layer.
            SortLayer(currentLayer, keyComparer);
            // With transposition, the layer's in-edge lists are resorted, adjacent swaps consider
            // only edges to the layer above, and then the out-edge lists of the layer above are
            // resorted because their targets moved.
            if (transpose)
            {
                SortLayerEdges(currentLayer, true, false);
                SQ(currentLayer, true, false);
                SortLayerEdges(previousLayer, false, true);
            }
            // Group sorting runs last, so groups end gathered after the key sort and swaps, with
            // moves judged by the edges to the layer above.
            if (useGroups)
            {
                SortGroups(layerIndex, true, false);
            }
        }

        /// <summary>Orders a layer according to its succeeding layer. </summary>
        internal virtual void BQ(int layerIndex)
        {
            // Mirror of XZ that reads successor positions in the layer below and, with
            // transposition, resorts out-edge lists here and in-edge lists of the layer below.
            VSE nextLayer = BE[layerIndex + 1];
            VSE currentLayer = BE[layerIndex];
            int nextSize = nextLayer.Count;
            int currentSize = currentLayer.Count;
            for (QEE cell = currentLayer.LE; cell != null; cell = cell.T())
            {
                KSE node = (KSE) cell.K;
                int index = node.U;
                switch (positionPolicy)
                {
                    case 1:
                        nodeKeys[index] = MedianPosition(node, currentSize, true, nextSize);
                        break;
                    case 0:
                        nodeKeys[index] = BarycenterPosition(node, currentSize, true, nextSize);
                        break;
                }
                nodeKeys[index] += (float) es[index] / (float) (nextSize * 200);
            }
            SortLayer(currentLayer, keyComparer);
            if (transpose)
            {
                SortLayerEdges(currentLayer, false, true);
                SQ(currentLayer, false, true);
                SortLayerEdges(nextLayer, true, false);
            }
            if (useGroups)
            {
                SortGroups(layerIndex, false, true);
            }
        }

        /// <summary>Computes the weighted median of the neighbour positions of a node. </summary>
        private float MedianPosition(KSE node, int layerSize, bool successors, int otherSize)
        {
            // Neighbour positions are collected one per edge into positionBuffer. With port data
            // at the neighbour's end, sides -2, -1 and 1 shift a position by -0.31, -0.3 and +0.3,
            // and the rank adds 0.01 per step. Example: a neighbour at 3 with side -1 and rank 2
            // gives 3 - 0.3 + 0.02 = 2.72.
            int count = 0;
            if (successors)
            {
                for (ABE edge = node.AE; edge != null; edge = edge.SE)
                {
                    float position = es[edge.G.U];
                    if (QE != null)
                    {
                        int index = edge.U;
                        switch (QE[index])
                        {
                            case -2:
                                position -= 0.31f;
                                break;
                            case -1:
                                position -= 0.3f;
                                break;
                            case 1:
                                position += 0.3f;
                                break;
                        }
                        position += FS[index] * 0.01f;
                    }
                    positionBuffer[count++] = position;
                }
            }
            else
            {
                for (ABE edge = node.IE; edge != null; edge = edge.CE)
                {
                    float position = es[edge.O.U];
                    if (ZE != null)
                    {
                        int index = edge.U;
                        switch (ZE[index])
                        {
                            case -2:
                                position -= 0.31f;
                                break;
                            case -1:
                                position -= 0.3f;
                                break;
                            case 1:
                                position += 0.3f;
                                break;
                        }
                        position += ME[index] * 0.01f;
                    }
                    positionBuffer[count++] = position;
                }
            }

            // The median is read by index from the filled range after JVC.S has processed it.
            JVC.S(positionBuffer, 0, count);
            int middle = count >> 1;
            // A node without neighbours keeps its relative place: its position is scaled from its
            // layer's size to the other layer's, so position 2 of 5 with 9 nodes opposite gives 8
            // * 2 / 4 = 4.
            if (count == 0)
            {
                return (float) ((otherSize - 1) * es[node.U]) / (float) (layerSize - 1);
            }
            // An odd count returns the middle value; a count of two returns the mean of both.
            if (count % 2 == 1)
            {
                return positionBuffer[middle];
            }
            if (count == 2)
            {
                return (positionBuffer[0] + positionBuffer[1]) * 0.5f;
            }
            // For an even count of four or more, the two middle values are weighted by the spread
            // on the opposite side, which pulls the result toward the tighter side. Example: 0, 1,
            // 4, 10 give left 1, right 6 and (1 * 6 + 4 * 1) / 7 = 10/7, about 1.43.
            float left = positionBuffer[middle - 1] - positionBuffer[0];
            float right = positionBuffer[count - 1] - positionBuffer[middle];
            if (left != 0f || right != 0f)
            {
                return (positionBuffer[middle - 1] * right + positionBuffer[middle] * left) / (left + right);
            }
            // When both spreads are zero, the plain mean of the two middle values is used.
            return (positionBuffer[middle - 1] + positionBuffer[middle]) * 0.5f;
        }

        /// <summary>Computes the average of the neighbour positions of a node. </summary>
        private float BarycenterPosition(KSE node, int layerSize, bool successors, int otherSize)
        {
            // The divisor is the node's VE or FE count, while the sum runs over the edge list;
            // positions get the same side and rank shifts as in MedianPosition. Example:
            // neighbours at 1 and 4 give 2.5.
            float sum = 0f;
            int degree = successors ? node.VE : node.FE;
            // Without neighbours in that direction, the same scaled own position as in
            // MedianPosition is returned.
            if (degree == 0)
            {
                return (float) ((otherSize - 1) * es[node.U]) / (float) (layerSize - 1);
            }
            if (successors)
            {
                for (ABE edge = node.AE; edge != null; edge = edge.SE)
                {
                    sum += es[edge.G.U];
                    if (QE != null)
                    {
                        int index = edge.U;
                        switch (QE[index])
                        {
                            case -1:
                                sum -= 0.3f;
                                break;
                            case -2:
                                sum -= 0.31f;
                                break;
                            case 1:
                                sum += 0.3f;
                                break;
                        }
                        sum += FS[index] * 0.01f;
                    }
                }
            }
            else
            {
                for (ABE edge = node.IE; edge != null; edge = edge.CE)
                {
                    sum += es[edge.O.U];
                    if (ZE != null)
                    {
                        int index = edge.U;
                        switch (ZE[index])
                        {
                            case -2:
                                sum -= 0.31f;
                                break;
                            case -1:
                                sum -= 0.3f;
                                break;
                            case 1:
                                sum += 0.3f;
                                break;
                        }
                        sum += ME[index] * 0.01f;
                    }
                }
            }
            return sum / degree;
        }

        /// <summary>Stores the current node positions. </summary>
        private void StorePositions(int[] array)
        {
            // Copies as many entries as the target array holds; arrays from CopyPositions match es
            // in length.
            System.Array.Copy(es, 0, array, 0, array.Length);
        }

        /// <summary>Restores stored node positions. </summary>
        private void RestorePositions(int[] array)
        {
            System.Array.Copy(array, 0, es, 0, array.Length);
        }

        /// <summary>Returns a copy of the current node positions. </summary>
        private int[] CopyPositions()
        {
            int[] tmp = new int[es.Length];
            StorePositions(tmp);
            return tmp;
        }

        /// <summary>Sets the node positions according to the layer order. </summary>
        private void InitPositions()
        {
            // Numbers each layer's nodes 0, 1, 2 and so on in list order.
            for (int l = 0; l < BE.Length; l++)
            {
                int j = 0;
                for (QEE tmp = BE[l].LE; tmp != null; tmp = tmp.T())
                {
                    es[((KSE) tmp.K).U] = j;
                    j++;
                }
            }
        }

        /// <summary>Reorders the layers according to the node positions. </summary>
        private void ApplyPositions()
        {
            // Each node is put into nodeBuffer at its es position, and the list cells are then
            // refilled from index 0, so es must hold exactly 0 to count-1 within each layer.
            // Example: A, B, C with positions 2, 0, 1 become B, C, A.
            for (int l = 0; l < BE.Length; l++)
            {
                MBE layer = BE[l];
                for (QEE tmp = layer.LE; tmp != null; tmp = tmp.T())
                {
                    KSE node = (KSE) tmp.K;
                    nodeBuffer[es[node.U]] = node;
                }
                int j = 0;
                for (QEE tmp = layer.LE; tmp != null; tmp = tmp.T())
                {
                    tmp.K = nodeBuffer[j++];
                }
            }
        }

        /// <summary>Sorts the nodes of a layer with the given comparer. </summary>
        private void SortLayer(MBE layer, System.Collections.IComparer comp)
        {
            // The layer's nodes are copied into nodeBuffer in list order, the range is handed to
            // TLE.Z with the comparer, and the cells are refilled in buffer order while es
            // receives each node's new index.
            JU iter = layer.JE();
            for (int i = 0; i < layer.Count; i++)
            {
                nodeBuffer[i] = (KSE) iter.SE;
                iter.G();
            }
            TLE.Z((System.Array) nodeBuffer, 0, layer.Count, comp);
            int j = 0;
            for (QEE tmp = layer.LE; tmp != null; tmp = tmp.T())
            {
                tmp.K = nodeBuffer[j];
                es[nodeBuffer[j].U] = j;
                j++;
            }
        }

        /// <summary>
        /// Runs EQ over every layer from layer 0 to the last.
        /// </summary>
        private void TransposeAll()
        {
            EQ(0, BE.Length - 1);
        }

        /// <summary>Swaps neighbouring nodes in the given layer interval as long as this reduces crossings. </summary>
        internal virtual void EQ(int start, int stop)
        {
            // A start greater than stop walks the layers down in index, otherwise up; either way
            // each layer's edge lists are resorted and SQ swaps with both neighbouring layers
            // considered.
            bool changed;
            if (start > stop)
            {
                do
                {
                    changed = false;
                    for (int l = start; l >= stop; l--)
                    {
                        VSE layer = BE[l];
                        SortLayerEdges(layer);
                        // changed is overwritten for each layer, so another round runs only when
                        // the last layer of the range reports a strict gain.
                        changed = SQ(layer, true, true);
                    }
                }
                while (changed);
            }
            else
            {
                do
                {
                    changed = false;
                    for (int l = start; l <= stop; l++)
                    {
                        VSE layer = BE[l];
                        SortLayerEdges(layer);
                        changed = SQ(layer, true, true);
                    }
                }
                while (changed);
            }
        }

        /// <summary>
        /// Resorts both edge lists of every node in the layer, so SQ counts on lists that follow
        /// the current positions.
        /// </summary>
        private void SortLayerEdges(VSE layer)
        {
            for (REE nodes = layer.OS(); nodes.O; nodes.G())
            {
                nodes.RE.BS(QS);
                nodes.RE.XE(this.MS);
            }
        }

        /// <summary>
        /// inEdges resorts the IE lists with MS, and outEdges resorts the AE lists with QS.
        /// </summary>
        private void SortLayerEdges(VSE layer, bool inEdges, bool outEdges)
        {
            for (REE nodes = layer.OS(); nodes.O; nodes.G())
            {
                if (outEdges)
                {
                    nodes.RE.BS(QS);
                }
                if (inEdges)
                {
                    nodes.RE.XE(this.MS);
                }
            }
        }

        /// <summary>Swaps neighbouring nodes of a layer where this reduces crossings. Returns whether a swap reduced crossings. </summary>
        internal virtual bool SQ(VSE layer, bool predecessors, bool successors)
        {
            // Makes a left-to-right pass and then a right-to-left pass over adjacent pairs,
            // comparing the crossings of each pair as it stands and swapped.
            bool changed = false;
            QEE next = layer.LE;
            for (int i = 0; i < layer.Count - 1; i++)
            {
                QEE current = next;
                next = current.T();
                KSE left = (KSE) current.K;
                KSE right = (KSE) next.K;
                // With groups, nodes with different nodeGroups entries, such as a grouped and an
                // ungrouped node, are never swapped.
                if (useGroups && nodeGroups[left.U] != nodeGroups[right.U])
                {
                    continue;
                }
                int before = 0;
                int after = 0;
                if (predecessors)
                {
                    // In the forward pass the swapped count is skipped when only one side is
                    // considered and the current count is 0, since no swap could lower it; after
                    // then stays 0 and no swap happens.
                    before = CountInEdgeCrossings(left, left.IE, right, right.IE);
                    if (successors || before > 0)
                    {
                        after = CountInEdgeCrossings(right, right.IE, left, left.IE);
                    }
                }
                if (successors)
                {
                    before += CountOutEdgeCrossings(left, left.AE, right, right.AE);
                    if (predecessors || before > 0)
                    {
                        after += CountOutEdgeCrossings(right, right.AE, left, left.AE);
                    }
                }
                // With both sides considered, equal counts also swap, but changed is set only for
                // a strict gain, so ties do not keep EQ looping.
                if (before > after || (predecessors && successors && before == after))
                {
                    if (before > after)
                    {
                        changed = true;
                    }
                    // A swap exchanges positions and cell contents; the forward pass then
                    // continues with the moved node as left, so one node can travel several places
                    // in a single pass.
                    int tmp = es[left.U];
                    es[left.U] = es[right.U];
                    es[right.U] = tmp;
                    next.K = left;
                    current.K = right;
                }
            }

            // The backward pass always computes both counts, starting from the last cell and
            // moving toward the first.
            QEE previous = layer.TE;
            for (int i = layer.Count - 1; i > 0; i--)
            {
                QEE current = previous;
                previous = current.R();
                KSE left = (KSE) previous.K;
                KSE right = (KSE) current.K;
                if (useGroups && nodeGroups[left.U] != nodeGroups[right.U])
                {
                    continue;
                }
                int before = 0;
                int after = 0;
                if (predecessors)
                {
                    before = CountInEdgeCrossings(left, left.IE, right, right.IE);
                    after = CountInEdgeCrossings(right, right.IE, left, left.IE);
                }
                if (successors)
                {
                    before += CountOutEdgeCrossings(left, left.AE, right, right.AE);
                    after += CountOutEdgeCrossings(right, right.AE, left, left.AE);
                }
                if (before > after || (predecessors && successors && before == after))
                {
                    if (before > after)
                    {
                        changed = true;
                    }
                    int tmp = es[left.U];
                    es[left.U] = es[right.U];
                    es[right.U] = tmp;
                    current.K = left;
                    previous.K = right;
                }
            }
            return changed;
        }

        /// <summary>Gathers the members of each node group within every layer. </summary>
        private void SortByGroups()
        {
            // With neither direction set, EvaluateMove returns 0 for every foreign node, so the
            // split rules in SortGroups decide alone where foreign nodes go.
            for (int i = 0; i < BE.Length; i++)
            {
                SortGroups(i, false, false);
            }
        }

        /// <summary>Moves foreign nodes out of the span of each node group of a layer. </summary>
        private void SortGroups(int layerIndex, bool predecessors, bool successors)
        {
            // Layers without a repeated group have nothing to gather.
            int[] groups = layerGroups[layerIndex];
            if (groups == null)
            {
                return;
            }

            MBE layer = BE[layerIndex];
            MBE members = new MBE();
            MBE others = new MBE();
            for (int g = 0; g < groups.Length; g++)
            {
                int group = groups[g];
                QEE first = null;
                QEE last = null;
                members.Clear();
                others.Clear();

                // first and last are the outermost cells of the group; a group with at most one
                // member in the layer leaves them equal and is skipped.
                QEE cell = layer.LE;
                while (cell != null && !InGroup(group, (KSE) cell.K))
                {
                    cell = cell.T();
                }
                if (cell != null)
                {
                    first = last = cell;
                    for (cell = cell.T(); cell != null; cell = cell.T())
                    {
                        if (InGroup(group, (KSE) cell.K))
                        {
                            last = cell;
                        }
                    }
                }
                if (first == last)
                {
                    continue;
                }

                // members collects the group's cells from first to last and others the foreign
                // cells between them; both lists hold layer cells, not nodes.
                cell = first;
                members.V(cell);
                for (cell = cell.T(); cell != last; cell = cell.T())
                {
                    if (InGroup(group, (KSE) cell.K))
                    {
                        members.I(cell);
                    }
                    else
                    {
                        others.I(cell);
                    }
                }
                members.I(cell);
                // A group that is already contiguous needs no move.
                if (others.Count <= 0)
                {
                    continue;
                }

                QEE[] cells = new QEE[others.Count];
                others.GE((System.Array) cells);
                int[] gains = new int[cells.Length];
                // int.MaxValue in gains marks an entry not yet evaluated, as the checks further
                // down test.
                JVC.P(gains, int.MaxValue);
                // split is the number of foreign cells, counted from the left, that go in front of
                // the group; the rest go behind it. The last foreign cell is evaluated first: if
                // even it prefers the front, all of them go in front.
                int gain = EvaluateMove(group, layer, members, cells[cells.Length - 1], predecessors, successors);
                bool toFront = gain < 0;
                gains[cells.Length - 1] = gain;

                int split;
                bool adjust = false;
                if (cells.Length == 1)
                {
                    // A single foreign cell goes in front only when its gain is negative.
                    split = toFront ? 1 : 0;
                }
                else if (toFront)
                {
                    split = cells.Length;
                }
                else
                {
                    // Otherwise the first foreign cell decides: if it also prefers the back, all
                    // go behind.
                    gain = EvaluateMove(group, layer, members, cells[0], predecessors, successors);
                    toFront = gain < 0;
                    gains[0] = gain;
                    bool undecided = gains[0] == 0 && gains[cells.Length - 1] == 0;
                    // When both ends have gain 0, the cells are split in half: 5 cells give split
                    // 2.
                    if (undecided)
                    {
                        split = cells.Length / 2;
                        adjust = true;
                    }
                    else if (toFront)
                    {
                        // A binary search finds where the preference turns from front to back; a
                        // zero gain counts as front in the first half of the cells. Example: gains
                        // -3 at 0 and 2 at 4, then -1 at 2 and 1 at 3, give low 2 and high 3, so
                        // cells 0 to 2 go in front.
                        int low = 0;
                        int high = cells.Length - 1;
                        while (high - low > 1)
                        {
                            int mid = low + (high - low) / 2;
                            gain = EvaluateMove(group, layer, members, cells[mid], predecessors, successors);
                            gains[mid] = gain;
                            bool front = gain != 0 ? gain < 0 : mid < cells.Length / 2;
                            if (front)
                            {
                                low = mid;
                            }
                            else
                            {
                                high = mid;
                            }
                        }
                        split = high;
                        adjust = true;
                    }
                    else
                    {
                        split = 0;
                    }
                }

                // If the cell at split belongs to a nested group with a smaller id, split is moved
                // so that the nested group's run of cells stays on one side.
                if (adjust)
                {
                    // keep the members of a nested group together
                    int nested = nodeGroups[((KSE) cells[split].K).U];
                    if (nested != int.MinValue && nested < group)
                    {
                        // gain is the last value computed above. When positive, split moves back
                        // to the start of the nested run, and the whole run goes in front only if
                        // its first cell prefers the front and the run's gains sum below 0.
                        if (gain > 0)
                        {
                            while (split > 0 && InGroup(nested, (KSE) cells[split - 1].K))
                            {
                                split--;
                            }
                            if (gains[split] == int.MaxValue)
                            {
                                gains[split] = EvaluateMove(group, layer, members, cells[split], predecessors, successors);
                            }
                            if (gains[split] < 0)
                            {
                                int sum = 0;
                                int k = split;
                                while (k < cells.Length && InGroup(nested, (KSE) cells[k].K))
                                {
                                    if (gains[k] == int.MaxValue)
                                    {
                                        gains[k] = EvaluateMove(group, layer, members, cells[k], predecessors, successors);
                                    }
                                    sum += gains[k];
                                    k++;
                                }
                                if (sum < 0)
                                {
                                    split = k;
                                }
                            }
                        }
                        else
                        {
                            // Otherwise split moves past the end of the run, and the whole run
                            // goes behind only if its last cell does not prefer the front and the
                            // run's gains sum above 0.
                            while (split < cells.Length && InGroup(nested, (KSE) cells[split].K))
                            {
                                split++;
                            }
                            if (gains[split - 1] == int.MaxValue)
                            {
                                gains[split - 1] = EvaluateMove(group, layer, members, cells[split - 1], predecessors, successors);
                            }
                            if (gains[split - 1] >= 0)
                            {
                                int sum = 0;
                                int k = split - 1;
                                while (k >= 0 && InGroup(nested, (KSE) cells[k].K))
                                {
                                    if (gains[k] == int.MaxValue)
                                    {
                                        gains[k] = EvaluateMove(group, layer, members, cells[k], predecessors, successors);
                                    }
                                    sum += gains[k];
                                    k--;
                                }
                                if (sum > 0)
                                {
                                    split = k + 1;
                                }
                            }
                        }
                    }
                }

                // Cells before split are relinked at first and the others at last; positions are
                // renumbered before the next group is handled.
                for (int k = 0; k < split; k++)
                {
                    layer.ME(cells[k]);
                    layer.H(cells[k], first);
                }
                for (int k = cells.Length - 1; k >= split; k--)
                {
                    layer.ME(cells[k]);
                    layer.U(cells[k], last);
                }
                UpdatePositions(layer);
            }
        }

        /// <summary>
        /// Compares placing a foreign node in front of the group members with placing it behind them.
        /// A negative result favours the front.
        /// </summary>
        private int EvaluateMove(int group, MBE layer, MBE members, QEE cell, bool predecessors, bool successors)
        {
            // Without a direction there are no edges to compare, so the move is neutral.
            if (!predecessors && !successors)
            {
                return 0;
            }

            int frontCrossings = 0;
            int backCrossings = 0;
            KSE node = (KSE) cell.K;
            // next and limit record where the node stands, so it can be put back, and so that the
            // first count covers the members that stood in front of it.
            QEE next = cell.T();
            int limit = es[node.U] + 1;

            // The cell is first moved to the front placement; positions and the edge lists of the
            // node's neighbours are refreshed, because the counters read both.
            layer.ME(cell);
            layer.H(cell, (QEE) members.W);
            UpdatePositions(layer);
            SortNeighborEdges(node, predecessors, successors);
            QEE member = members.LE;
            // Front case: crossings of the node placed left of each member it would jump over.
            while (es[((KSE) ((QEE) member.K).K).U] < limit)
            {
                KSE other = (KSE) ((QEE) member.K).K;
                if (InGroup(group, other))
                {
                    if (predecessors)
                    {
                        frontCrossings += CountInEdgeCrossings(node, node.IE, other, other.IE);
                    }
                    if (successors)
                    {
                        frontCrossings += CountOutEdgeCrossings(node, node.AE, other, other.AE);
                    }
                }
                member = member.T();
            }

            // Back case: the cell moves to the back placement, and the remaining members, the ones
            // it would jump over that way, are counted with the node on their right.
            layer.ME(cell);
            layer.U(cell, (QEE) members.CE);
            UpdatePositions(layer);
            SortNeighborEdges(node, predecessors, successors);
            for (; member != null; member = member.T())
            {
                KSE other = (KSE) ((QEE) member.K).K;
                if (InGroup(group, other))
                {
                    if (predecessors)
                    {
                        backCrossings += CountInEdgeCrossings(other, other.IE, node, node.IE);
                    }
                    if (successors)
                    {
                        backCrossings += CountOutEdgeCrossings(other, other.AE, node, node.AE);
                    }
                }
            }

            // The cell returns in front of next, and positions and neighbour edge lists are
            // restored before front minus back is returned.
            layer.ME(cell);
            layer.H(cell, next);
            UpdatePositions(layer);
            SortNeighborEdges(node, predecessors, successors);
            return frontCrossings - backCrossings;
        }

        /// <summary>Sorts the edges of the neighbours of a node. </summary>
        private void SortNeighborEdges(KSE n, bool predecessors, bool successors)
        {
            // The sources of the edges that DE yields get their AE lists resorted with QS, and the
            // targets of JE's edges their IE lists with MS, since those orders depend on this
            // node's position.
            if (predecessors)
            {
                for (YBE edges = n.DE(); edges.O; edges.G())
                {
                    edges.PE.O.BS(QS);
                }
            }
            if (successors)
            {
                for (YBE edges = n.JE(); edges.O; edges.G())
                {
                    edges.PE.G.XE(this.MS);
                }
            }
        }

        /// <summary>Sets the node positions of a layer according to its order. </summary>
        private void UpdatePositions(MBE layer)
        {
            // Renumbers one layer 0, 1, 2 and so on in list order after cells were moved.
            int i = 0;
            for (QEE tmp = layer.LE; tmp != null; tmp = tmp.T())
            {
                es[((KSE) tmp.K).U] = i++;
            }
        }

        /// <summary>Checks whether the node belongs to the given group. </summary>
        private bool InGroup(int group, KSE n)
        {
            // int.MinValue marks ungrouped nodes, so it never matches, not even another ungrouped
            // node.
            return group != int.MinValue && nodeGroups[n.U] == group;
        }

        /// <summary>Returns the group object of the given node. </summary>
        private object GetGroup(KSE n)
        {
            // The provider is looked up on each call; without it every node has a null group,
            // which HZ skips.
            OBE provider = ez.RE(VS);
            if (provider != null)
            {
                return provider.Q(n);
            }
            return null;
        }

        /// <summary>Counts crossings between the outgoing edges of two nodes placed in the given order. </summary>
        private int CountOutEdgeCrossings(KSE first, ABE firstEdges, KSE second, ABE secondEdges)
        {
            // Merge-style count for first placed left of second; both AE lists must be sorted by
            // target position. Each first edge crosses every second edge with a smaller target
            // position, and passed counts those met so far. Example: targets 1, 3 against 0, 2
            // give 1 + 2 = 3.
            int passed = 0;
            int crossings = 0;
            while (firstEdges != null && secondEdges != null)
            {
                int firstPosition = es[firstEdges.G.U];
                int secondPosition = es[secondEdges.G.U];
                // Edges to the same target cross when the first edge's target side code is higher,
                // or, with equal codes, when both have ranks and the first rank is higher.
                if (QE != null && firstPosition == secondPosition)
                {
                    int firstSide = QE[firstEdges.U];
                    int secondSide = QE[secondEdges.U];
                    if (firstSide > secondSide)
                    {
                        crossings++;
                    }
                    else if (firstSide == secondSide)
                    {
                        int firstRank = FS[firstEdges.U];
                        int secondRank = FS[secondEdges.U];
                        if (firstRank != 0 && secondRank != 0 && firstRank > secondRank)
                        {
                            crossings++;
                        }
                    }
                }
                // Equal positions advance the first list without adding to passed, so same-target
                // edges count only through the side check above.
                if (firstPosition > secondPosition)
                {
                    passed++;
                    secondEdges = secondEdges.SE;
                }
                else
                {
                    crossings += passed;
                    firstEdges = firstEdges.SE;
                }
            }
            // Each remaining first edge lies right of every second edge already passed, so each
            // adds passed.
            while (firstEdges != null)
            {
                crossings += passed;
                firstEdges = firstEdges.SE;
            }
            return crossings;
        }

        /// <summary>Counts crossings between the incoming edges of two nodes placed in the given order. </summary>
        private int CountInEdgeCrossings(KSE first, ABE firstEdges, KSE second, ABE secondEdges)
        {
            // Mirror of CountOutEdgeCrossings on IE lists, using source positions and the source
            // side codes and ranks.
            int passed = 0;
            int crossings = 0;
            while (firstEdges != null && secondEdges != null)
            {
                int firstPosition = es[firstEdges.O.U];
                int secondPosition = es[secondEdges.O.U];
                if (ZE != null && firstPosition == secondPosition)
                {
                    int firstSide = ZE[firstEdges.U];
                    int secondSide = ZE[secondEdges.U];
                    if (firstSide > secondSide)
                    {
                        crossings++;
                    }
                    else if (firstSide == secondSide)
                    {
                        int firstRank = ME[firstEdges.U];
                        int secondRank = ME[secondEdges.U];
                        if (firstRank != 0 && secondRank != 0 && firstRank > secondRank)
                        {
                            crossings++;
                        }
                    }
                }
                if (firstPosition > secondPosition)
                {
                    passed++;
                    secondEdges = secondEdges.CE;
                }
                else
                {
                    crossings += passed;
                    firstEdges = firstEdges.CE;
                }
            }
            while (firstEdges != null)
            {
                crossings += passed;
                firstEdges = firstEdges.CE;
            }
            return crossings;
        }

        /// <summary>Whether node groups are considered. </summary>
        public virtual bool CQ
        {
            get
            {
                return useGroups;
            }
            set
            {
                useGroups = value;
            }
        }

        /// <summary>The maximum number of restarts. </summary>
        public virtual int NQ
        {
            get
            {
                return maxRounds;
            }
            // Caps the restart rounds in IZ; a value of 0 or less skips them.
            set
            {
                maxRounds = value;
            }
        }

        /// <summary>
        /// Orders nodes by their nodeKeys entries through TLE.I; SortLayer uses it after XZ, BQ, IZ
        /// or ApplyChainPositions have set the keys.
        /// </summary>
        private sealed class KeyComparer : System.Collections.IComparer
        {
            private readonly UNE owner;

            public KeyComparer(UNE owner)
            {
                this.owner = owner;
            }

            public int Compare(object a, object b)
            {
                return TLE.I(owner.nodeKeys[((KSE) a).U], owner.nodeKeys[((KSE) b).U]);
            }
        }

        /// <summary>
        /// Orders edges by the random key of their source node, passed through MAC.S;
        /// RandomizeOrder hands it to ez.DS as the in-edge comparer.
        /// </summary>
        private sealed class SourceKeyComparer : System.Collections.IComparer
        {
            private readonly UNE owner;

            public SourceKeyComparer(UNE owner)
            {
                this.owner = owner;
            }

            public int Compare(object a, object b)
            {
                return TLE.I(MAC.S(owner.nodeKeys[((ABE) a).O.U]), MAC.S(owner.nodeKeys[((ABE) b).O.U]));
            }
        }

        /// <summary>
        /// Same for the key of the target node; RandomizeOrder uses it for the out-edge lists.
        /// </summary>
        private sealed class TargetKeyComparer : System.Collections.IComparer
        {
            private readonly UNE owner;

            public TargetKeyComparer(UNE owner)
            {
                this.owner = owner;
            }

            public int Compare(object a, object b)
            {
                return TLE.I(MAC.S(owner.nodeKeys[((ABE) a).G.U]), MAC.S(owner.nodeKeys[((ABE) b).G.U]));
            }
        }

        /// <summary>
        /// Holds the UNE whose layerer and BE lists the traversal callback uses.
        /// </summary>
        private sealed class LayerCollector : UX
        {
            private readonly UNE owner;

            public LayerCollector(UNE owner)
            {
                this.owner = owner;
            }

            protected override void BE(KSE node, int index)
            {
                int layer = owner.layerer.J(node);
                owner.BE[layer].I(node);
            }
        }

        /// <summary>
        /// In-edge comparer used when source ranks exist: by source position, then source side
        /// code, then rank, with ranked edges before unranked ones and two ranks compared through
        /// TLE.I, then the same three keys at the target. Example: two edges from one source with
        /// side 0 and ranks 2 and 0 put the rank-2 edge first.
        /// </summary>
        internal class QNE : System.Collections.IComparer
        {
            private readonly UNE owner;

            internal QNE(UNE owner)
            {
                this.owner = owner;
            }

            public virtual int Compare(object o1, object o2)
            {
                ABE a = (ABE) o1;
                ABE b = (ABE) o2;
                int result = TLE.I(owner.es[a.O.U], owner.es[b.O.U]);
                if (result != 0)
                {
                    return result;
                }
                int first = a.U;
                int second = b.U;
                result = TLE.I(owner.ZE[first], owner.ZE[second]);
                if (result != 0)
                {
                    return result;
                }
                int firstRank = owner.ME[first];
                int secondRank = owner.ME[second];
                if (firstRank > 0)
                {
                    return secondRank > 0 ? TLE.I(firstRank, secondRank) : -1;
                }
                if (secondRank > 0)
                {
                    return 1;
                }
                result = TLE.I(owner.es[a.G.U], owner.es[b.G.U]);
                if (result != 0)
                {
                    return result;
                }
                result = TLE.I(owner.QE[first], owner.QE[second]);
                if (result != 0)
                {
                    return result;
                }
                firstRank = owner.FS[first];
                secondRank = owner.FS[second];
                if (firstRank > 0)
                {
                    return secondRank > 0 ? TLE.I(firstRank, secondRank) : -1;
                }
                return secondRank > 0 ? 1 : 0;
            }
        }

        /// <summary>
        /// Out-edge comparer used when target ranks exist; same rules as QNE, with the target keys
        /// first and the source keys as tie-breakers.
        /// </summary>
        internal class MNE : System.Collections.IComparer
        {
            private readonly UNE owner;

            internal MNE(UNE owner)
            {
                this.owner = owner;
            }

            public virtual int Compare(object o1, object o2)
            {
                ABE a = (ABE) o1;
                ABE b = (ABE) o2;
                int result = TLE.I(owner.es[a.G.U], owner.es[b.G.U]);
                if (result != 0)
                {
                    return result;
                }
                int first = a.U;
                int second = b.U;
                result = TLE.I(owner.QE[first], owner.QE[second]);
                if (result != 0)
                {
                    return result;
                }
                int firstRank = owner.FS[first];
                int secondRank = owner.FS[second];
                if (firstRank > 0)
                {
                    return secondRank > 0 ? TLE.I(firstRank, secondRank) : -1;
                }
                if (secondRank > 0)
                {
                    return 1;
                }
                result = TLE.I(owner.es[a.O.U], owner.es[b.O.U]);
                if (result != 0)
                {
                    return result;
                }
                result = TLE.I(owner.ZE[first], owner.ZE[second]);
                if (result != 0)
                {
                    return result;
                }
                firstRank = owner.ME[first];
                secondRank = owner.ME[second];
                if (firstRank > 0)
                {
                    return secondRank > 0 ? TLE.I(firstRank, secondRank) : -1;
                }
                return secondRank > 0 ? 1 : 0;
            }
        }

        /// <summary>
        /// Out-edge order for the port-aware count: source side code and rank come first, and
        /// target position only after them, so a node's AE list runs by port before position.
        /// </summary>
        internal class DNE : System.Collections.IComparer
        {
            private readonly UNE owner;

            internal DNE(UNE owner)
            {
                this.owner = owner;
            }

            public virtual int Compare(object o1, object o2)
            {
                ABE a = (ABE) o1;
                ABE b = (ABE) o2;
                int first = a.U;
                int second = b.U;
                int result = TLE.I(owner.ZE[first], owner.ZE[second]);
                if (result != 0)
                {
                    return result;
                }
                int firstRank = owner.ME[first];
                int secondRank = owner.ME[second];
                if (firstRank > 0)
                {
                    return secondRank > 0 ? TLE.I(firstRank, secondRank) : -1;
                }
                if (secondRank > 0)
                {
                    return 1;
                }
                result = TLE.I(owner.es[a.G.U], owner.es[b.G.U]);
                if (result != 0)
                {
                    return result;
                }
                result = TLE.I(owner.QE[first], owner.QE[second]);
                if (result != 0)
                {
                    return result;
                }
                firstRank = owner.FS[first];
                secondRank = owner.FS[second];
                if (firstRank > 0)
                {
                    return secondRank > 0 ? TLE.I(firstRank, secondRank) : -1;
                }
                return secondRank > 0 ? 1 : 0;
            }
        }

        /// <summary>
        /// In-edge counterpart of DNE: target side code and rank first, then source position,
        /// source side code and source rank.
        /// </summary>
        internal class JNE : System.Collections.IComparer
        {
            private readonly UNE owner;

            internal JNE(UNE owner)
            {
                this.owner = owner;
            }

            public virtual int Compare(object o1, object o2)
            {
                ABE a = (ABE) o1;
                ABE b = (ABE) o2;
                int first = a.U;
                int second = b.U;
                int result = TLE.I(owner.QE[first], owner.QE[second]);
                if (result != 0)
                {
                    return result;
                }
                int firstRank = owner.FS[first];
                int secondRank = owner.FS[second];
                if (firstRank > 0)
                {
                    return secondRank > 0 ? TLE.I(firstRank, secondRank) : -1;
                }
                if (secondRank > 0)
                {
                    return 1;
                }
                result = TLE.I(owner.es[a.O.U], owner.es[b.O.U]);
                if (result != 0)
                {
                    return result;
                }
                result = TLE.I(owner.ZE[first], owner.ZE[second]);
                if (result != 0)
                {
                    return result;
                }
                firstRank = owner.ME[first];
                secondRank = owner.ME[second];
                if (firstRank > 0)
                {
                    return secondRank > 0 ? TLE.I(firstRank, secondRank) : -1;
                }
                return secondRank > 0 ? 1 : 0;
            }
        }

        /// <summary>
        /// Port coordinate comparer for RankEdges; it hands o2 before o1 to TLE.I and reads the
        /// source port through ez.DN or the target port through ez.JN, with coordinate S or P.
        /// </summary>
        internal class HNE : System.Collections.IComparer
        {
            internal bool atSource;
            internal bool secondary;
            private readonly UNE owner;

            internal HNE(UNE owner, bool atSource, bool secondary)
            {
                this.owner = owner;
                this.atSource = atSource;
                this.secondary = secondary;
            }

            public virtual int Compare(object o1, object o2)
            {
                ABE a = (ABE) o2;
                ABE b = (ABE) o1;
                if (atSource)
                {
                    if (secondary)
                    {
                        return TLE.I(owner.ez.DN(a).S, owner.ez.DN(b).S);
                    }
                    return TLE.I(owner.ez.DN(a).P, owner.ez.DN(b).P);
                }
                if (secondary)
                {
                    return TLE.I(owner.ez.JN(a).S, owner.ez.JN(b).S);
                }
                return TLE.I(owner.ez.JN(a).P, owner.ez.JN(b).P);
            }
        }
    }
}

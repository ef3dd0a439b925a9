/*
 * Wraps an SYC layerer so that it can run on a plain graph and produce a layer index per node plus
 * a set of reversed edges. YF gives every node a fresh TRB record in a private map, wraps the map
 * in a ZRB provider and an empty QRB layer list, and lets the inner SYC fill the layers. It then
 * writes each node's layer index into layerIndices. Every edge whose source lies in a later layer
 * than its target is passed to graph.JC and collected. The nested QRB and JRB keep the layer list
 * and each layer's node list, and update each node's record with its layer and position whenever
 * nodes are added, reordered or removed. QRB renumbers layers lazily through a flag that JRB.D
 * checks.
 */
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Util;
using zaldaNia.jalsaTro.Layout;

namespace A
{
    /// <inheritdoc />
    internal class XRB : RYC
    {
        private SYC inner;
        /// <summary>Creates a new instance which uses the given SYC.</summary>
        public XRB(SYC inner)
        {
            // inner must never be null: this constructor throws ArgumentNullException, and the
            // setter throws ArgumentException.
            if (inner == null)
            {
                throw new System.ArgumentNullException();
            }
            this.inner = inner;
        }

        /// <inheritdoc />
        public virtual int YF(OFC graph, OCC layerIndices, XGC reversedEdges)
        {
            // Each node gets a fresh TRB with null source, data and type, and TRB turns the null
            // type into ZHC.XRC.G; the inner algorithm reads these records through the provider.
            OCC nodeData = DNM.I();
            MCC edgeData = DNM.U();
            CSC dataProvider = new XRB.ZRB(nodeData, edgeData);
            for (SCC nodes = graph.AB(); nodes.J; nodes.Q())
            {
                DBC node = nodes.LC;
                QHC data = new XRB.TRB(null, null, null);
                nodeData.T(node, data);
            }
            BSC layers = new XRB.QRB(dataProvider);
            // The inner SYC builds layers through QRB.R and JRB.S, which set each node's layer and
            // position in its record.
            inner.SF(graph, layers, dataProvider);
            for (int index = 0; index < layers.H(); index++)
            {
                MSC layer = layers.U(index);
                for (SCC cursor = layer.F.XB(); cursor.J; cursor.Q())
                {
                    DBC node = cursor.LC;
                    // The layer index is the position in the final list; for example, nodes of the
                    // third layer get 2.
                    layerIndices.Q(node, index);
                }
            }
            // Cleared first so that the set holds only the edges handled by this call.
            reversedEdges.Clear();
            for (VGC edges = graph.KB(); edges.J; edges.Q())
            {
                KGC edge = edges.EC;
                // Edges within one layer or pointing to a later layer are left alone; only a
                // source with a larger index than its target triggers graph.JC.
                if (layerIndices.W(edge.J) > layerIndices.W(edge.Q))
                {
                    graph.JC(edge);
                    reversedEdges.K((object)edge);
                }
            }
            // Equals the number of layers the inner SYC created.
            return layers.H();
        }

        /// <summary> Returns the inner algorithm.</summary>
        public virtual SYC G()
        {
            return inner;
        }

        /// <summary> Sets the inner algorithm.</summary>
        public virtual void G(SYC value)
        {
            // Replacing inner changes only later YF calls, which read the field afresh.
            if (value == null)
            {
                throw new System.ArgumentException("null");
            }
            inner = value;
        }

        /// <summary>
        /// Base record for a node that stores its layer, position, source, data and node. It throws
        /// NotSupportedException from D, F, both G overloads, RC, LC and MC unless a subclass
        /// overrides them.
        /// </summary>
        internal abstract class WRB : XRB.NRB
        {
            internal MSC aiq;

            internal int M;

            internal readonly SSC I;

            internal ADC P;

            internal DBC U;

            /// <inheritdoc />
            public abstract CRC YC
            {
                get;
            }

            /// <inheritdoc />
            internal WRB(SSC source, ADC data)
            {
                I = source;
                P = data;
            }

            /// <inheritdoc />
            public virtual ZHC.XRC L
            {
                get
                {
                    return ZHC.XRC.G;
                }
            }

            /// <inheritdoc />
            public ADC H
            {
                get
                {
                    return P;
                }
            }

            /// <inheritdoc />
            public SSC S
            {
                get
                {
                    return I;
                }
            }

            /// <inheritdoc />
            public virtual KGC D
            {
                get
                {
                    throw new System.NotSupportedException();
                }
            }

            /// <inheritdoc />
            public virtual void G(KGC edge)
            {
                throw new System.NotSupportedException();
            }

            /// <inheritdoc />
            public virtual DBC F
            {
                get
                {
                    throw new System.NotSupportedException();
                }
            }

            /// <inheritdoc />
            public virtual void G(DBC node)
            {
                throw new System.NotSupportedException();
            }

            /// <inheritdoc />
            public virtual int K
            {
                // Reads the layer's index through JRB.D so lazy renumbering applies; IC must have
                // run first, because aiq starts null.
                get
                {
                    return aiq.D;
                }
            }

            /// <inheritdoc />
            public virtual DBC O
            {
                get
                {
                    return null;
                }
            }

            /// <inheritdoc />
            public virtual int W
            {
                get
                {
                    return M;
                }
            }

            /// <inheritdoc />
            public virtual void IC(MSC layer)
            {
                aiq = layer;
            }

            /// <inheritdoc />
            public virtual void PC(int position)
            {
                M = position;
            }

            /// <inheritdoc />
            public virtual BSC T
            {
                get
                {
                    return null;
                }
            }

            /// <inheritdoc />
            public virtual object Z
            {
                get
                {
                    return null;
                }
            }

            /// <inheritdoc />
            public virtual DBC J
            {
                get
                {
                    return U;
                }
            }

            /// <inheritdoc />
            public virtual void EC(DBC node)
            {
                U = node;
            }

            /// <inheritdoc />
            public virtual WCC Q
            {
                get
                {
                    return null;
                }
            }

            /// <inheritdoc />
            public virtual WCC RC(KGC edge)
            {
                throw new System.NotSupportedException();
            }

            /// <inheritdoc />
            public virtual void LC(WCC cell)
            {
                throw new System.NotSupportedException();
            }

            /// <inheritdoc />
            public virtual int V()
            {
                return 0;
            }

            /// <inheritdoc />
            public virtual WT BC(int side)
            {
                return null;
            }

            /// <inheritdoc />
            public virtual WT MC(int side, OAC layout)
            {
                throw new System.NotSupportedException();
            }

            /// <inheritdoc />
            public virtual void UC(ADC data)
            {
                P = data;
            }

        }

        /// <summary>Implementation of NRB which keeps its edges and its four sides.</summary>
        internal class TRB : XRB.WRB, XRB.NRB
        {
            /// <summary>
            /// G is the node's edge list, created on the first RC call; M holds the four sides,
            /// created on the first MC call.
            /// </summary>
            internal TGC G;

            internal WT[] M;

            internal readonly ZHC.XRC I;

            /// <inheritdoc />
            internal TRB(SSC source, ADC data, ZHC.XRC type)
                : base(source, data)
            {
                // A null type falls back to ZHC.XRC.G, so L never returns null for this class.
                if (type == null)
                {
                    type = ZHC.XRC.G;
                }
                this.I = type;
            }

            /// <inheritdoc />
            public override ZHC.XRC L
            {
                get
                {
                    return I;
                }
            }

            /// <inheritdoc />
            public override CRC YC
            {
                get
                {
                    return CRC.G;
                }
            }

            /// <inheritdoc />
            public override WCC Q
            {
                get
                {
                    // Gives the first edge cell, or null before any edge has been added.
                    if (G == null)
                    {
                        return null;
                    }
                    return G.UC;
                }
            }

            /// <inheritdoc />
            public override WCC RC(KGC edge)
            {
                if (this.G == null)
                {
                    this.G = new TGC();
                }
                return this.G.S(edge);
            }

            /// <inheritdoc />
            public override void LC(WCC cell)
            {
                // Needs a prior RC call, because only RC creates the list.
                this.G.NC(cell);
            }

            /// <inheritdoc />
            public override int V()
            {
                // Reports 0 until the first RC call creates the list.
                if (G == null)
                {
                    return 0;
                }
                return G.Count;
            }

            /// <inheritdoc />
            public override WT MC(int side, OAC layout)
            {
                // Only sides 0 to 3 exist, and each is built once from the current layout and then
                // reused. For example, L 40 and H 20 give side 0 WT(0, 40, 0), side 1 WT(0, 20,
                // 40), side 2 WT(0, 40, 20) and side 3 WT(0, 20, 0).
                if (this.M == null)
                {
                    this.M = new WT[4];
                }
                if (this.M[side] == null)
                {
                    switch (side)
                    {
                        case 0:
                            this.M[side] = new WT(0.0d, layout.L, 0.0d);
                            break;
                        case 1:
                            this.M[side] = new WT(0.0d, layout.H, layout.L);
                            break;
                        case 2:
                            this.M[side] = new WT(0.0d, layout.L, layout.H);
                            break;
                        case 3:
                            this.M[side] = new WT(0.0d, layout.H, 0.0d);
                            break;
                    }
                }
                return this.M[side];
            }

            /// <inheritdoc />
            public override WT BC(int side)
            {
                // Unlike MC, this never creates a side: it returns null until MC has made that
                // side.
                if (M == null)
                {
                    return null;
                }
                return M[side];
            }

        }

        /// <summary>
        /// Read-only view over the two maps; YF fills only the node map, with TRB records.
        /// </summary>
        internal sealed class ZRB : CSC
        {
            internal OCC G;

            internal MCC M;

            /// <summary>Creates a new instance from the given maps.</summary>
            public ZRB(OCC nodeData, MCC edgeData)
            {
                this.G = nodeData;
                this.M = edgeData;
            }

            /// <inheritdoc />
            public XHC I(KGC edge)
            {
                return (XHC)M.F(edge);
            }

            /// <inheritdoc />
            public QHC P(DBC node)
            {
                // Casts whatever the map holds for the node; in YF that is a TRB for every node of
                // the graph.
                return (QHC)this.G.F(node);
            }
        }

        internal sealed class QRB : BSC
        {
            internal readonly ZGC air;

            internal readonly CSC M;

            internal bool I;

            /// <inheritdoc />
            internal QRB(CSC dataProvider)
            {
                air = new ZCB();
                M = dataProvider;
            }

            /// <inheritdoc />
            public BSC P()
            {
                // P makes a new, empty layer list that shares the same provider; it does not copy
                // these layers.
                return new XRB.QRB(M);
            }

            /// <inheritdoc />
            public MSC U(int index)
            {
                return (MSC)air.PB(index);
            }

            /// <inheritdoc />
            public MSC R(GRC type, int index)
            {
                // An index below the count inserts and marks indices stale, an index equal to the
                // count appends, and a larger one throws. For example, with 3 layers, R(t, 1)
                // inserts a layer with G 1, while the two shifted layers keep 1 and 2 until G()
                // runs.
                if (air.Count > index)
                {
                    MSC inserted = new XRB.QRB.JRB(this, (sbyte)type, index);
                    air.K(index, (object)inserted);
                    I = true;
                    return inserted;
                }
                if (air.Count != index)
                {
                    throw new System.IndexOutOfRangeException();
                }
                MSC appended = new XRB.QRB.JRB(this, (sbyte)type, index);
                air.K((object)appended);
                return appended;
            }

            /// <inheritdoc />
            public void L(int index)
            {
                // Removing the last layer shifts nothing, so only earlier removals mark indices
                // stale; the removed layer's G becomes -1, so a later L call on it throws.
                if (index < air.Count - 1)
                {
                    I = true;
                }
                XRB.QRB.JRB layer = (XRB.QRB.JRB)air.IB(index);
                layer.G = -1;
            }

            /// <inheritdoc />
            public int H()
            {
                return air.Count;
            }

            /// <summary>
            /// Renumbers every layer to its list position and clears the stale flag; it is called
            /// lazily from JRB.D.
            /// </summary>
            internal void G()
            {
                if (I)
                {
                    for (int index = 0; index < air.Count; index++)
                    {
                        XRB.QRB.JRB layer = (XRB.QRB.JRB)air.PB(index);
                        layer.G = index;
                    }
                    I = false;
                }
            }

            internal sealed class JRB : MSC
            {
                internal int G;

                internal ABC M;

                internal sbyte I;

                internal XGC P;

                private readonly XRB.QRB owner;

                public JRB(XRB.QRB layers, sbyte type, int index)
                {
                    owner = layers;
                    this.M = new ABC();
                    P = new XGC();
                    this.G = index;
                    this.I = type;
                }

                /// <inheritdoc />
                public void L()
                {
                    if (G < 0)
                    {
                        throw new System.InvalidOperationException();
                    }
                    owner.L(D);
                }

                /// <inheritdoc />
                public void S(DBC node)
                {
                    // The node's record must be an NRB. It gets this layer and a position equal to
                    // the node count before the append, so the third node added gets 2.
                    XRB.NRB data = (XRB.NRB)owner.M.P(node);
                    data.IC(this);
                    data.PC(M.Count);
                    M.K((object)node);
                }

                /// <inheritdoc />
                public int D
                {
                    get
                    {
                        // Renumbers all layers first when an insert or removal left the indices
                        // stale.
                        if (owner.I)
                        {
                            owner.G();
                        }
                        return G;
                    }
                }

                /// <inheritdoc />
                public KMC H
                {
                    get
                    {
                        // H always reads null, and assignments to it are ignored.
                        return null;
                    }
                    set
                    {
                    }

                }

                /// <inheritdoc />
                public ABC F
                {
                    get
                    {
                        return M;
                    }
                }

                /// <inheritdoc />
                public GRC K
                {
                    get
                    {
                        return (GRC)I;
                    }
                }

                /// <inheritdoc />
                public void O(TGC nodes)
                {
                    // Rewrites the layer's cells in place in the given order and sets positions 0,
                    // 1, 2 and so on; the counts must match, or ArgumentException is thrown.
                    if (nodes.Count != M.Count)
                    {
                        throw new System.ArgumentException();
                    }
                    WCC sourceCell = nodes.UC;
                    WCC targetCell = M.UC;
                    int index = 0;
                    // Walks both lists in step; the equal counts checked above keep targetCell
                    // non-null for every step.
                    while (sourceCell != null)
                    {
                        DBC node = (DBC)sourceCell.R;
                        targetCell.R = node;
                        XRB.NRB data = (XRB.NRB)owner.M.P(node);
                        data.PC(index);
                        index++;
                        sourceCell = sourceCell.P();
                        targetCell = targetCell.P();
                    }
                }

                /// <inheritdoc />
                public void L(DBC node)
                {
                    // Removes the node's cell and renumbers the remaining nodes from 0 without
                    // gaps; removing B from A, B, C gives A 0 and C 1. The removed node's record
                    // keeps its old layer and position.
                    int index = 0;
                    for (WCC cell = M.UC; cell != null; cell = cell.P())
                    {
                        DBC current = (DBC)cell.R;
                        if ((object)current != (object)node)
                        {
                            XRB.NRB data = (XRB.NRB)owner.M.P(current);
                            data.PC(index);
                            index++;
                        }
                        else
                        {
                            M.NC(cell);
                        }
                    }
                }

                /// <inheritdoc />
                public TGC W
                {
                    get
                    {
                        return P;
                    }
                }

                /// <inheritdoc />
                public void T(KGC edge)
                {
                    // Edges added here are returned through W.
                    P.K((object)edge);
                }
            }
        }

        /// <inheritdoc />
        internal interface NRB : QHC
        {
            /// <summary>Sets the layer this node belongs to.</summary>
            void IC(MSC layer);

            /// <summary>Sets the position of this node within its layer.</summary>
            void PC(int position);

            /// <summary>Sets the associated node.</summary>
            void EC(DBC node);

            /// <summary>Associates the given ADC instance with this QHC instance.</summary>
            void UC(ADC data);

            /// <summary>Adds the given edge and returns its cell.</summary>
            WCC RC(KGC edge);

            /// <summary>Removes the given cell.</summary>
            void LC(WCC cell);
        }
    }
}

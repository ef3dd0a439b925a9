/*
 * AR runs JYA.R and uses ClusterSplitter to replace each cluster's boundary in layout.W() with a
 * ring of new split nodes. It then builds an OEA over the layout graph, marks the edges and nodes
 * the layout flags, and attaches listeners that carry insets, halo and border values from edges to
 * their parts. Finally it starts the OEA from the first edge of the tree's first child. SR removes
 * the maps and listeners, calls V() and WR() on the splitter and hands off to GPA.R. SR
 * dereferences splitter, which only AR assigns, so AR must run first.
 */
using zaldaNia.jalsaTro.Algorithms;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
using SimpleGraph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace A
{
    internal class PPA : FPA
    {
        private EYA layout;
        private zaldaNia.jalsaTro.Algorithms.Graph graph;
        private EPA tree;
        private YXR edges;
        private OEA splitter;
        private BXR insetsProvider;
        private BXR haloProvider;
        private NXR insetsMap;
        private NXR haloMap;
        private NXR borderInfoMap;
        private RYA insetsListener;
        private RYA haloListener;
        private RYA borderInfoListener;
        public PPA(EYA layout, YXR edges)
        {
            this.layout = layout;
            this.edges = edges;
            graph = layout.U();
            // The insets and halo maps exist only when the graph supplies a provider under HKL.U
            // or LZR.R; the border info map is always created and registered.
            insetsProvider = graph.IR(HKL.U);
            if (insetsProvider != null)
            {
                insetsMap = graph.RL();
                graph.WL(bar, insetsMap);
            }
            haloProvider = graph.IR(LZR.R);
            if (haloProvider != null)
            {
                haloMap = UZL.W();
                graph.WL(L, haloMap);
            }
            borderInfoMap = graph.RL();
            graph.WL(S, borderInfoMap);
            tree = layout.W();
        }
        public static readonly string bar = "y.layout.orthogonal.cluster.NodeSplitter.INSETS_KEY";
        public static readonly string L = "y.layout.orthogonal.cluster.NodeSplitter.HALO_KEY";
        public static readonly string S = "y.layout.orthogonal.cluster.NodeSplitter.BORDER_INFO_KEY";
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void XR(OEA value)
        {
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void RR(int value)
        {
        }
        public virtual void AR()
        {
            JYA.R(layout, edges);
            layout.L();
            // layout.L() runs before the cluster walk and layout.S() after it, so all of
            // ClusterSplitter's graph changes happen between the two calls.
            WBA.R((JQA)new PPA.ClusterSplitter(this), (EQA)tree);
            layout.S();
            splitter = new OEA(layout.U());
            PXR cursor = layout.U().GA();
            while (cursor.Q)
            {
                OXR edge = cursor.UR;
                OXR original = layout.O(edge);
                // Each edge is paired with layout.O(edge) in the splitter, and edges for which
                // layout.J holds also get splitter.D.
                splitter.S(edge, original);
                if (layout.J(edge))
                {
                    splitter.D(edge);
                }
                cursor.P();
            }
            IRR nodes = graph.CA();
            while (nodes.Q)
            {
                VAR node = nodes.IR;
                if (layout.IR(node) || layout.V(node))
                {
                    splitter.V(node);
                }
                nodes.P();
            }
            splitter.D();
            if (insetsMap != null)
            {
                insetsListener = new PPA.ZPA(insetsMap);
                splitter.L(insetsListener);
            }
            if (haloMap != null)
            {
                haloListener = new PPA.ZPA(haloMap);
                splitter.L(haloListener);
            }
            borderInfoListener = new PPA.QPA(borderInfoMap);
            splitter.L(borderInfoListener);
            // The start edge is the first edge listed by layout.M for the node of the root's first
            // child.
            XBA firstChild = (XBA)tree.I().W().AR;
            OXR firstEdge = layout.M(firstChild.R()).ZA().UR;
            splitter.U(splitter.P(firstEdge));
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual OEA LR()
        {
            return splitter;
        }
        public virtual void SR()
        {
            // Each map is unregistered with ML under the key it was added with. The halo map is
            // only dropped, while the insets and border maps are also passed to graph.LL.
            if (insetsMap != null)
            {
                graph.ML(bar);
                graph.LL(insetsMap);
            }
            if (insetsListener != null)
            {
                splitter.R(insetsListener);
            }
            if (haloMap != null)
            {
                graph.ML(L);
                haloMap = null;
            }
            if (haloListener != null)
            {
                splitter.R(haloListener);
            }
            if (borderInfoListener != null)
            {
                splitter.R(borderInfoListener);
            }
            graph.ML(S);
            graph.LL(borderInfoMap);
            splitter.V();
            splitter.WR();
            // GPA.R runs last, so cluster bounds and edge paths are read after the splitter's V()
            // and WR() calls.
            GPA.R(layout, edges);
        }
        private class ClusterSplitter : JQA
        {
            private readonly PPA owner;
            internal ClusterSplitter(PPA owner):base()
            {
                this.owner = owner;
            }
            public virtual void U(KQA treeNode)
            {
                // The M() node and nodes where I() holds are skipped, so only the remaining XBA
                // nodes are cast and split.
                if (treeNode.M())
                {
                    return;
                }
                if (treeNode.I())
                {
                    return;
                }
                XBA clusterNode = (XBA) treeNode;
                VAR cluster = clusterNode.R();
                YXR boundaryEdges = owner.layout.K(cluster);
                // A cluster with no boundary edges is left unchanged.
                if (boundaryEdges.Count == 0)
                {
                    return;
                }
                TAR splitNodes = new TAR();
                PXR cursor = boundaryEdges.ZA();
                cursor.RR();
                while (cursor.Q)
                {
                    OXR edge = cursor.UR;
                    OXR edgeReverse = owner.layout.O(edge);
                    OXR adjacent = owner.layout.M(edge);
                    OXR adjacentReverse;
                    // When adjacent.P is the cluster, that edge becomes adjacentReverse and its
                    // layout.O counterpart becomes adjacent.
                    if (adjacent.P != cluster)
                    {
                        adjacentReverse = owner.layout.O(adjacent);
                    }
                    else
                    {
                        adjacentReverse = adjacent;
                        adjacent = owner.layout.O(adjacent);
                    }
                    VAR splitNode = owner.graph.KR();
                    owner.layout.S(splitNode);
                    // edge and adjacent get splitNode as the first node argument of YR and their
                    // reverses get it as the second, so all four edges of the pair now meet at
                    // splitNode.
                    owner.graph.YR(edge, splitNode, edge.P);
                    owner.graph.YR(adjacent, splitNode, adjacent.P);
                    owner.graph.YR(edgeReverse, edgeReverse.Q, splitNode);
                    owner.graph.YR(adjacentReverse, adjacentReverse.Q, splitNode);
                    // layout.M(splitNode) records edge and then adjacent; the ring loop below
                    // reads this list again through YA() and QA().
                    YXR splitEdges = owner.layout.M(splitNode);
                    splitEdges.J(edge);
                    splitEdges.J(adjacent);
                    splitNodes.J(splitNode);
                    cursor.H();
                }
                FP insets = null;
                if (owner.insetsProvider != null)
                {
                    insets = DOL.R((object) owner.insetsProvider.O(cluster));
                }
                LZR halo = null;
                if (owner.haloProvider != null)
                {
                    halo = (LZR) owner.haloProvider.O(cluster);
                }
                YXR ringEdges = new YXR();
                // Each split node gets one ring edge from the node before it, starting from
                // splitNodes.NA(), so k split nodes produce k ring edges, each with a reverse from
                // layout.H.
                VAR previousNode = splitNodes.NA();
                IRR nodeCursor = splitNodes.EA();
                while (nodeCursor.Q)
                {
                    VAR currentNode = nodeCursor.IR;
                    OXR ringEdge = owner.graph.GR(previousNode, currentNode);
                    if (owner.insetsProvider != null)
                    {
                        // Each ring edge and its reverse take the cluster's insets and halo when
                        // the providers exist, and always take the cluster as border info; these
                        // are the values the listeners copy to parts on a split.
                        owner.insetsMap.D(ringEdge, insets);
                    }
                    if (owner.haloProvider != null)
                    {
                        owner.haloMap.D(ringEdge, halo);
                    }
                    owner.layout.UR(ringEdge);
                    owner.borderInfoMap.D(ringEdge, cluster);
                    OXR reverseRingEdge = owner.layout.H(ringEdge);
                    owner.layout.UR(reverseRingEdge);
                    owner.borderInfoMap.D(reverseRingEdge, cluster);
                    // Only the reverse ring edge is passed to layout.I().D, while ringEdges
                    // collects the forward edges that go to layout.S(cluster, ringEdges).
                    owner.layout.I().D(reverseRingEdge);
                    ringEdges.J(ringEdge);
                    YXR nodeEdges = owner.layout.M(previousNode);
                    owner.layout.W(previousNode, nodeEdges.YA(), ringEdge);
                    nodeEdges = owner.layout.M(currentNode);
                    owner.layout.W(currentNode, nodeEdges.QA(), reverseRingEdge);
                    previousNode = currentNode;
                    nodeCursor.P();
                }
                owner.layout.S(cluster, ringEdges);
                // The cluster node goes to graph.BR only after its boundary edges have been moved
                // onto split nodes and its ring has been recorded.
                owner.graph.BR(cluster);
            }
        }
        /// <summary>
        /// Copies the edge's map value to every part on a split. On a merge, the edge receives
        /// the value stored for parts[0].
        /// </summary>
        internal class ZPA : RYA
        {
            internal NXR R;
            internal ZPA(NXR map):base()
            {
                this.R = map;
            }
            public virtual void XR(OXR edge, OXR[] parts)
            {
                for (int i = 0; i < parts.Length; i++)
                {
                    this.R.D(parts[i], this.R.O(edge));
                }
            }
            /// <summary>
            /// parts[0] is read with no length check, so an empty parts array throws
            /// IndexOutOfRangeException.
            /// </summary>
            public virtual void RR(OXR[] parts, OXR edge)
            {
                this.R.D(edge, this.R.O(parts[0]));
            }
            /// <summary>
            /// AR and LR make no changes to the map.
            /// </summary>
            public virtual void AR(OXR edge, CAL[] first, CAL[] second)
            {
            }
            public virtual void LR(OXR edge, CAL[] first, CAL[] second)
            {
            }
        }
        /// <summary>
        /// Copies map values exactly as ZPA does; AR attaches it to the border info map, whose
        /// values are the cluster VAR of each ring edge.
        /// </summary>
        internal class QPA : RYA
        {
            internal NXR R;
            internal QPA(NXR map):base()
            {
                this.R = map;
            }
            public virtual void XR(OXR edge, OXR[] parts)
            {
                for (int i = 0; i < parts.Length; i++)
                {
                    this.R.D(parts[i], this.R.O(edge));
                }
            }
            public virtual void RR(OXR[] parts, OXR edge)
            {
                this.R.D(edge, this.R.O(parts[0]));
            }
            public virtual void AR(OXR edge, CAL[] first, CAL[] second)
            {
            }
            public virtual void LR(OXR edge, CAL[] first, CAL[] second)
            {
            }
        }
    }
}

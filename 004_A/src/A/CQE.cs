/*
 * Builds an editable copy of a wrapped graph and its visualization provider, so that nodes, edges,
 * layouts and port candidates can be changed on the copy and later written back. The constructor
 * copies every node, then every edge, then wraps each data provider of the wrapped graph so that
 * lookups made with copies are answered with their originals. Maps link each original to its copy
 * and each copy, and each copied port candidate, back to its original. NP re-syncs the copy's
 * nodes and edges with the wrapped graph, LP pushes layouts and candidate data back, and PP
 * exposes this instance's layouts keyed by original objects.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace A {
    /// <summary>
    /// A utility class for creating graphs from other graphs.
    /// </summary>
    public class CQE : FZE {
        /// <summary>
        /// Per-copy layouts and port candidate arrays, filled from the wrapped provider in IE and
        /// ZE and created empty on demand by JC and HC.
        /// </summary>
        private IEE nodeLayouts;
        private XBE edgeLayouts;
        private IEE nodePortCandidates;
        private XBE edgePortCandidates;
        /// <summary>
        /// Map each copied port candidate to the copy node or edge that owns it; UC reads these.
        /// </summary>
        private IVC candidateNodes;
        private IVC candidateEdges;
        /// <summary>
        /// Copy-to-original maps, read by TP, RP, LP and the label wrappers to translate a copy
        /// into its original.
        /// </summary>
        private IEE originalNodes;
        /// <summary>
        /// Map each copied port candidate to the wrapped candidate it was made from, so
        /// NodeLabels.BE can translate candidates too.
        /// </summary>
        private IVC originalNodeCandidates;
        private XBE originalEdges;
        private IVC originalEdgeCandidates;
        /// <summary>
        /// One map from original to copy for both nodes and edges; KP and FP cast the result to the
        /// expected kind.
        /// </summary>
        private IVC copies;
        private OX wrappedGraph;
        private KZE wrappedProvider;
        /// <summary>
        /// Exact runtime types of the node map and edge map a Graph creates, used by
        /// CopyDataProviders to recognize such maps.
        /// </summary>
        private static readonly Type nodeMapType;
        private static readonly Type edgeMapType;
        /// <summary>
        /// Creates a throwaway graph with one node map and one edge map only to record their
        /// runtime types, passing each map to EC or SC on that graph afterwards.
        /// </summary>
        static CQE() {
            Graph graph = new Graph();
            IEE nodeMap = graph.XS();
            nodeMapType = nodeMap.GetType();
            graph.EC(nodeMap);
            XBE edgeMap = graph.BC();
            edgeMapType = edgeMap.GetType();
            graph.SC(edgeMap);
        }

        /// <summary>
        /// Convenience constructor.
        /// </summary>
        public CQE(FZE graph) : this((OX)graph, (KZE)graph) { }

        /// <summary>
        /// Stores the wrapped graph and provider and creates every map before the copy steps below,
        /// which fill them.
        /// </summary>
        public CQE(OX graph, KZE provider) {
            candidateNodes = new VAC();
            candidateEdges = new VAC();
            wrappedGraph = graph;
            wrappedProvider = provider;
            nodeLayouts = XS();
            nodePortCandidates = XS();
            edgeLayouts = BC();
            edgePortCandidates = BC();
            originalNodes = XS();
            originalEdges = BC();
            originalEdgeCandidates = new VAC();
            originalNodeCandidates = new VAC();
            copies = new VAC();
            // Nodes are copied first because ZE finds an edge's endpoints through the copies map,
            // which holds nodes only after CopyNodes has run.
            CopyNodes(graph);
            CopyEdges(graph);
            CopyDataProviders(graph);
            // Under keys ADE.S and ADE.P, a copy node or edge yields the wrapped provider's value
            // for its original, or the original itself when the wrapped graph has no provider
            // under that key.
            OBE nodeProvider = graph.RE(ADE.S);
            LC(ADE.S, new NodeLabelMapper(this, nodeProvider));
            OBE edgeProvider = graph.RE(ADE.P);
            LC(ADE.P, new EdgeLabelMapper(this, edgeProvider));
        }
        private void CopyDataProviders(OX graph) {
            // Registers every data provider of the wrapped graph under the same key, wrapped so
            // that lookups made with copies are answered by the provider using the originals.
            object[] keys = graph.KE;
            for (int i = 0; i < keys.Length; ++i) {
                OBE provider = graph.RE(keys[i]);
                // The exact-type tests come before the GBE test, so node maps and edge maps get
                // the narrower wrappers that translate only nodes or only edges.
                if (provider.GetType() == nodeMapType) {
                    LC(keys[i], new NodeMapLabels(this, (IEE)provider));
                    continue;
                }
                if (provider.GetType() == edgeMapType) {
                    LC(keys[i], new EdgeLabels(this, (XBE)provider));
                    continue;
                }
                // Any other writable provider gets a wrapper that translates nodes, edges and both
                // kinds of port candidates and forwards writes.
                if (provider is GBE) {
                    LC(keys[i], new SimpleNodeLabels(this, provider));
                    continue;
                }
                // Remaining providers get the read-only wrapper.
                LC(keys[i], new NodeLabels(this, provider));
            }
        }
        private void CopyEdges(OX graph) {
            HG edges = graph.PE();
            while (edges.I) ZE(edges.Z());
        }

        /// <summary>
        /// Creates a copy of the given original edge.
        /// </summary>
        public virtual ABE ZE(object original) {
            // The endpoints are looked up as copies of the original source and target, so the
            // original nodes must have been copied before this edge.
            KSE source = (KSE)copies.M(wrappedGraph.LE(original));
            KSE target = (KSE)copies.M(wrappedGraph.TE(original));
            ABE edge = ZE(source, target);
            originalEdges.H(edge, original);
            copies.D(original, edge);
            // The copy gets its own PQE with its own point list and the wrapped source and target
            // points, so edits to the copy leave the wrapped layout unchanged until LP.
            edgeLayouts.H(edge, new PQE(wrappedProvider.ZC(original)));
            UQE[] candidates = wrappedProvider.MC(original);
            UQE[] copiedCandidates = new UQE[candidates.Length];
            // Each wrapped edge candidate becomes a YQE with a new TY built from its location,
            // registered both to the new edge and to the wrapped candidate it came from; the
            // copied array keeps the wrapped order, which LP relies on.
            for (int i = 0; i < copiedCandidates.Length; ++i) {
                YQE copy = new YQE();
                copy.K = new TY(candidates[i].K);
                copy.F = candidates[i].F;
                copy.Q = candidates[i].V;
                copy.Z = candidates[i].Z;
                copiedCandidates[i] = copy;
                candidateEdges.D(copiedCandidates[i], edge);
                originalEdgeCandidates.D(copiedCandidates[i], candidates[i]);
            }
            edgePortCandidates.H(edge, copiedCandidates);
            return edge;
        }
        
        /// <summary>
        /// Returns a producer whose node and edge creation goes through IE and ZE of this instance,
        /// so the copies and originals maps are filled for them as well.
        /// </summary>
        protected override RBE.BBE VE() {
            return new PathwayLabelProducer(this);
        }
        private void CopyNodes(OX graph) {
            HG nodes = graph.NE();
            while (nodes.I) IE(nodes.Z());
        }
        /// <summary>
        /// Creates a copy of the given original node.
        /// </summary>
        /// <param name="original">
        /// the original node
        /// </param>
        /// <returns>the node</returns>
        public virtual KSE IE(object original) {
            // Registers the new node in both directions, then copies the wrapped bounds into a new
            // VQE and copies the port candidates.
            KSE node = IE();
            copies.D(original, node);
            originalNodes.H(node, original);
            nodeLayouts.H(node, new VQE(wrappedProvider.IC(original)));
            RQE[] candidates = wrappedProvider.QC(original);
            RQE[] copiedCandidates = new RQE[candidates.Length];
            // Node candidates are copied like edge candidates: a PJE with a new TY location and
            // the same F and V, mapped to the node and to the wrapped candidate, in the wrapped
            // order.
            for (int i = 0; i < copiedCandidates.Length; ++i) {
                PJE copy = new PJE();
                copy.K = new TY(candidates[i].K);
                copy.F = candidates[i].F;
                copy.V = candidates[i].V;
                copiedCandidates[i] = copy;
                candidateNodes.D(copiedCandidates[i], node);
                originalNodeCandidates.D(copiedCandidates[i], candidates[i]);
            }
            nodePortCandidates.H(node, copiedCandidates);
            return node;
        }
        /// <summary>
        /// Synchronizes the nodes and edges of this instance with the wrapped graph.
        /// </summary>
        public virtual void NP() {
            // Nodes are synchronized first so that edges added by SyncEdges find copies of their
            // endpoints.
            SyncNodes();
            SyncEdges();
        }
        private void SyncEdges() {
            // Collects the current wrapped edges into a set for the membership tests below.
            IAC originals = new IAC(SS);
            HG edges = wrappedGraph.PE();
            while (edges.I) {
                originals.M(edges.Z());
            }
            YBE cursor = ZS();
            while (cursor.O) {
                ABE edge = cursor.PE;
                // Copy edges whose original is no longer among the wrapped edges are passed to ME.
                if (!originals.Contains(RP(edge))) ME(edge);
                cursor.G();
            }
            HG iterator = originals.HE();
            while (iterator.I) {
                object original = iterator.Z();
                ABE copy = FP(original);
                // Wrapped edges that have no copy, or whose copy has a null H, get a fresh copy
                // through ZE.
                if (copy == null || copy.H == null) ZE(original);
            }
        }
        private void SyncNodes() {
            // Same three steps as SyncEdges, for nodes: gather the wrapped nodes, pass copies
            // whose original is gone to QE, and copy wrapped nodes that have no copy or whose copy
            // has a null H.
            IAC originals = new IAC(BS);
            HG nodes = wrappedGraph.NE();
            while (nodes.I) {
                originals.M(nodes.Z());
            }
            REE cursor = IS();
            while (cursor.O) {
                KSE node = cursor.RE;
                if (!originals.Contains(TP(node))) QE(node);
                cursor.G();
            }
            HG iterator = originals.HE();
            while (iterator.I) {
                object original = iterator.Z();
                KSE copy = KP(original);
                if (copy == null || copy.H == null) IE(original);
            }
        }
        /// <summary>Returns the vertex visualization.</summary>
        public override FQE JC(KSE node) {
            // Never returns null: a node without a stored layout gets an empty VQE, which is
            // stored so later calls return the same instance.
            FQE layout = (FQE)nodeLayouts.Q(node);
            if (layout == null) {
                layout = new VQE();
                nodeLayouts.H(node, layout);
            }
            return layout;
        }
        /// <summary>Returns the provided edge visualization.</summary>
        public override NQE JC(ABE edge) {
            // Same lazy creation for edges, with an empty PQE.
            NQE layout = (NQE)edgeLayouts.Q(edge);
            if (layout == null) {
                layout = new PQE();
                edgeLayouts.H(edge, layout);
            }
            return layout;
        }
        /// <summary>Returns the provided vertex port candidate visualizations.</summary>
        public override RQE[] HC(KSE node) {
            // Nodes and edges without stored candidates get an empty array that is kept, so
            // callers can iterate the result without a null check.
            RQE[] candidates = (RQE[])nodePortCandidates.Q(node);
            if (candidates == null) {
                candidates = new RQE[0];
                nodePortCandidates.H(node, candidates);
            }
            return candidates;
        }
        /// <summary>Returns the provided edge port candidate visualizations.</summary>
        public override UQE[] HC(ABE edge) {
            UQE[] candidates = (UQE[])edgePortCandidates.Q(edge);
            if (candidates == null) {
                candidates = new UQE[0];
                edgePortCandidates.H(edge, candidates);
            }
            return candidates;
        }
        /// <summary>Returns the vertex.</summary>
        public override KSE UC(RQE candidate) {
            // Resolves a copied node candidate to the copy node it was registered for in IE; the
            // edge overload below uses the map filled in ZE.
            return (KSE)candidateNodes.M(candidate);
        }
        /// <summary>Returns the edge.</summary>
        public override ABE UC(UQE candidate) {
            return (ABE)candidateEdges.M(candidate);
        }
        /// <summary>
        /// Returns the visualization provider that contains the graph
        /// visualizations of this instance.
        /// </summary>
        public virtual KZE PP {
            get {
                // A new provider object is returned on each access; it holds no data of its own
                // and reads this instance's layouts and candidates through the copies map.
                return new GraphVisualizationProvider(this);
            }
            
        }
        /// <summary>
        /// Writes the node layouts, edge paths and port candidates of this instance
        /// back to the wrapped visualization provider.
        /// </summary>
        /// <remarks>
        /// Changes to this instance don't have an effect on the wrapped
        /// visualization provider until this method has been executed.
        /// </remarks>
        public virtual void LP() {
            // Walks all copy nodes, then all copy edges, and writes their data into the objects
            // the wrapped provider returns for the originals.
            REE nodes = IS();
            while (nodes.O) {
                KSE node = nodes.RE;
                object original = originalNodes.Q(node);
                FQE layout = JC(node);
                if (layout != null) {
                    FQE target = wrappedProvider.IC(original);
                    // The size and top-left position of the copy's layout are copied onto the
                    // wrapped node layout.
                    target.Z(layout.F, layout.V);
                    target.I(layout.R, layout.K);
                }
                RQE[] candidates = HC(node);
                if (candidates != null) {
                    RQE[] targetCandidates = wrappedProvider.QC(original);
                    // The loop runs over the wrapped array's length and pairs entries by index,
                    // which matches because IE built the copied array from the same wrapped array
                    // in the same order; only F and the location are written back.
                    for (int i = 0; i < targetCandidates.Length; ++i) {
                        targetCandidates[i].F = candidates[i].F;
                        targetCandidates[i].K.NS(candidates[i].K);
                    }
                }
                nodes.G();
            }
            YBE edges = ZS();
            while (edges.O) {
                ABE edge = edges.PE;
                object original = originalEdges.Q(edge);
                NQE layout = JC(edge);
                if (layout != null) {
                    NQE target = wrappedProvider.ZC(original);
                    target.I = layout.I;
                    target.Z = layout.Z;
                    // With equal point counts the wrapped points are overwritten in place;
                    // otherwise the wrapped list is cleared and rebuilt, e.g. a wrapped path of 3
                    // points and a copy with 2 gives V followed by two F calls.
                    if (target.T() == layout.T()) {
                        for (int i = 0; i < layout.T(); i++) {
                            RY point = layout.R(i);
                            target.K(i, point.T, point.R);
                        }
                    } else {
                        target.V();
                        for (int i = 0; i < layout.T(); i++) {
                            RY point = layout.R(i);
                            target.F(point.T, point.R);
                        }
                    }
                }
                // Edge candidates are written back by index, as for nodes.
                UQE[] candidates = HC(edge);
                if (candidates != null) {
                    UQE[] targetCandidates = wrappedProvider.MC(original);
                    for (int i = 0; i < targetCandidates.Length; ++i) {
                        targetCandidates[i].F = candidates[i].F;
                        targetCandidates[i].K.NS(candidates[i].K);
                    }
                }
                edges.G();
            }
        }
        /// <summary>Returns the original node of the given copy.</summary>
        public virtual Object TP(KSE node) {
            return originalNodes.Q(node);
        }
        /// <summary>Returns the original edge of the given copy.</summary>
        public virtual Object RP(ABE edge) {
            return originalEdges.Q(edge);
        }
        /// <summary>Returns the copy of the given original node.</summary>
        public virtual KSE KP(Object original) {
            // The shared copies map holds both kinds, so this cast only fits when the original is
            // a node.
            return (KSE)copies.M(original);
        }
        /// <summary>Returns the copy of the given original edge.</summary>
        public virtual ABE FP(Object original) {
            return (ABE)copies.M(original);
        }
        /// <summary>
        /// Returns the graph that is wrapped by this instance.
        /// </summary>
        public virtual OX VP {
            get {
                return wrappedGraph;
            }
            
        }
        /// <summary>
        /// Returns the visualization provider that is wrapped by this
        /// instance.
        /// </summary>
        public virtual KZE AP {
            get {
                return wrappedProvider;
            }
            
        }
        /// <summary>
        /// Label source for key ADE.S: a copy node maps to the wrapped provider's value for its
        /// original; items that are not nodes give null.
        /// </summary>
        private sealed class NodeLabelMapper : PO {
            private readonly OBE originalProvider;
            private readonly CQE owner;
            public NodeLabelMapper(CQE owner, OBE originalProvider) {
                this.owner = owner;
                this.originalProvider = originalProvider;
            }
            public override Object Q(Object item) {
                if (item is KSE) {
                    Object original = owner.originalNodes.Q(item);
                    return originalProvider != null && original != null ? originalProvider.Q(original) : original;
                }
                return null;
            }
        }
        /// <summary>
        /// Edge counterpart for key ADE.P, resolving copy edges through originalEdges.
        /// </summary>
        private sealed class EdgeLabelMapper : PO {
            private readonly OBE originalProvider;
            private readonly CQE owner;
            public EdgeLabelMapper(CQE owner, OBE originalProvider) {
                this.owner = owner;
                this.originalProvider = originalProvider;
            }
            public override Object Q(Object item) {
                if (item is ABE) {
                    Object original = owner.originalEdges.Q(item);
                    return originalProvider != null && original != null ? originalProvider.Q(original) : original;
                }
                return null;
            }
        }
        /// <summary>
        /// Graph-copy callbacks: node and edge creation go through IE and ZE with the given
        /// original, and the graph parameters are not used.
        /// </summary>
        private sealed class PathwayLabelProducer :RBE.BBE {
            private readonly CQE owner;
			public PathwayLabelProducer(CQE owner) {
                this.owner = owner;
            }
			/// <summary>Creates a node for the given original node.</summary>
            public KSE V(Graph graph, KSE original) {
                return owner.IE(original);
            }
            /// <summary>Creates an edge for the given original edge.</summary>
            public ABE I(Graph graph, KSE source, KSE target, ABE original) {
                return owner.ZE(original);
            }
			/// <summary>Creates a new, empty graph copy.</summary>
            public Graph Z() {
				// A new empty copy wraps a fresh VZE as both its graph and its visualization
				// provider, through the convenience constructor.
				return new CQE((FZE)new VZE());
            }
            /// <summary>No action here.</summary>
            public void Q(Graph source, Graph target) {
			}
            /// <summary>No action here.</summary>
            public void M(Graph source, Graph target, IVC nodeMap, IVC edgeMap) {
			}
        }
        /// <summary>
        /// Read-only view over a wrapped provider: each query translates the item to its original
        /// with BE and asks the wrapped provider; when there is no original the result is null, 0
        /// or false.
        /// </summary>
        internal class NodeLabels : OBE {
			internal OBE inner;
            private readonly CQE owner;
            internal NodeLabels(CQE owner, OBE inner) {
                this.owner = owner;
                this.inner = inner;
            }
            public virtual Object Q(Object item) {
                Object original = BE(item);
                return original != null ? inner.Q(original) : null;
            }
            public virtual int J(Object item) {
                Object original = BE(item);
                return original != null ? inner.J(original) : 0;
            }
            public virtual double D(Object item) {
                Object original = BE(item);
                return original != null ? inner.D(original) : 0;
            }
            public virtual bool M(Object item) {
                Object original = BE(item);
                return original != null && inner.M(original);
            }
            internal virtual Object BE(object item) {
                // Copy nodes and edges map to their originals, copied port candidates to the
                // wrapped candidates, and any other item is passed through unchanged.
                return item is KSE ? owner.originalNodes.Q(item) : item is ABE ? owner.originalEdges.Q(item)
               : item is RQE ? owner.originalNodeCandidates.M(item) : item is UQE ? owner.originalEdgeCandidates.M(item) : item;
            }
        }
        /// <summary>
        /// Adds writes to NodeLabels; a write for an item without an original is dropped.
        /// </summary>
        internal class SimpleNodeLabels :NodeLabels, GBE {
            internal GBE acceptor;
            private readonly CQE owner;
            internal SimpleNodeLabels(CQE owner, OBE inner) : base(owner, inner) {
				this.owner = owner;
				// The constructor casts the wrapped provider to GBE, so only writable providers
				// may be passed in.
				acceptor = (GBE) inner;
            }
            public virtual void H(Object item, Object value) {
                Object original = BE(item);
                if (original != null) acceptor.H(original, value);
            }
            public virtual void G(Object item, int value) {
                Object original = BE(item);
                if (original != null) acceptor.G(original, value);
            }
            public virtual void O(Object item, double value) {
                Object original = BE(item);
                if (original != null) acceptor.O(original, value);
            }
            public virtual void U(Object item, bool value) {
                Object original = BE(item);
                if (original != null) acceptor.U(original, value);
            }
        }
        /// <summary>
        /// Wrapper for node maps: only copy nodes translate; any other item yields null, so reads
        /// give defaults and writes are ignored.
        /// </summary>
        internal class NodeMapLabels :SimpleNodeLabels {
            private readonly CQE owner;
            internal NodeMapLabels(CQE owner, IEE map) : base(owner, map) {
				this.owner = owner;
            }
            internal override object BE(object item) {
                return item is KSE ? owner.originalNodes.Q(item) : null;
            }
        }
        /// <summary>
        /// Wrapper for edge maps, with the same rule applied to copy edges.
        /// </summary>
        internal class EdgeLabels :SimpleNodeLabels {
            private readonly CQE owner;
            internal EdgeLabels(CQE owner, XBE map) : base(owner, map) {
				this.owner = owner;
            }
            internal override object BE(object item) {
                return item is ABE ? owner.originalEdges.Q(item) : null;
            }
        }
        /// <summary>
        /// Visualization provider keyed by original objects: each lookup maps the original to its
        /// copy through the copies map and returns this instance's data for that copy.
        /// </summary>
        private sealed class GraphVisualizationProvider : KZE {
			private readonly CQE owner;
            public GraphVisualizationProvider(CQE owner) {
                this.owner = owner;
            }
            public FQE IC(Object original) {
                return owner.JC((KSE)owner.copies.M(original));
            }
            public NQE ZC(Object original) {
                return owner.JC((ABE)owner.copies.M(original));
            }
            public RQE[] QC(Object original) {
                return owner.HC((KSE)owner.copies.M(original));
            }
            public UQE[] MC(Object original) {
                return owner.HC((ABE)owner.copies.M(original));
            }
            public HY DC() {
                return owner.DC();
            }
        }
    }
}

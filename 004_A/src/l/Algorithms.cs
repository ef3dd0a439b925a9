/*
 * Holds the working state for building a planar embedding of a graph whose nodes are placed in a
 * cluster tree, and numbers group components for a layout stage. ClusterEmbeddingData keeps
 * per-edge and per-node records in maps taken from the graph, creating each record on first
 * access. It splits each node's edges into an inner and an outer list by comparing tree nodes, and
 * it walks faces of its embedding through a successor object that reads those lists. ClusterTree
 * maps graph nodes to the tree nodes those comparisons use. GroupComponentStage labels nodes with
 * component numbers by walking group children depth first.
 */
namespace l {
    using l;
    using System;
    using System.IO;
    using System.Collections;
    using zaldaNia.jalsaTro.Algorithms;
    /// <summary>
    /// Every record getter below allocates a record if none exists yet. Reading a flag on an
    /// untouched edge or node therefore stores a default record instead of failing.
    /// </summary>
    internal sealed class ClusterEmbeddingData {
        internal Graph graph;
        internal niK embedding;
        private ClusterTree tree;
        private DC nodeData;
        private Ds edgeData;
        /// <summary>
        /// This one successor instance is handed to the embedding by AttachFaceEdgeSuccessor and
        /// passed to every face walk in ReplaceFace. As a result, face tracing follows this
        /// object's inner and outer lists.
        /// </summary>
        private readonly nOw faceEdgeSuccessor;
        public ClusterEmbeddingData(pn graph, ClusterTree clusterTree) {
            faceEdgeSuccessor = new ClusterEmbeddingData.FaceEdgeSuccessor(this);
            this.graph = graph;
            tree = clusterTree;
            // The node and edge maps are obtained from the graph here and given back only in
            // DisposeMaps.
            nodeData = graph.EX();
            edgeData = graph.EM();
        }
        public niK Embedding {
            get {
                return embedding;
            }
            set {
                embedding = value;
            }
        }
        /// <summary>
        /// This returns both maps to the graph. Every record accessor reads these maps, so
        /// DisposeMaps belongs after all other use of the object.
        /// </summary>
        public void DisposeMaps() {
            graph.nk(nodeData);
            graph.nr(edgeData);
        }
        public ClusterTree ClusterTree {
            get {
                return tree;
            }
        }
        public Graph Graph {
            get {
                return graph;
            }
        }
        public bool IsReverseEdge(Dp edge) {
            return embedding.IH(edge);
        }
        /// <summary>
        /// The embedding is cast to nfV, so this call assumes the stored embedding is of that type.
        /// AttachFaceEdgeSuccessor, ReplaceFace and SplitFace make the same cast.
        /// </summary>
        public void SetEdgeMark(Dp edge, bool value) {
            ((nfV)embedding).sl(edge, value);
        }
        public nif GetFace(Dp edge) {
            return embedding.Y(edge);
        }
        public Dp GetReverseEdge(Dp edge) {
            return embedding.G(edge);
        }
        public void SetReverseEdge(Dp edge, Dp reverse) {
            embedding.v(edge, reverse);
        }
        public nsz GetFaces() {
            return embedding.t();
        }
        public void AttachFaceEdgeSuccessor() {
            ((nfV)embedding).a(faceEdgeSuccessor);
        }
        /// <summary>
        /// Value is a single slot shared with SetAssociatedEdge and SetSegmentList. Storing a list
        /// here replaces whatever those stored, while their Has flags keep their old values.
        /// Passing null clears HasEdgeList.
        /// </summary>
        public void SetEdgeList(Dp edge, De list) {
            SetHasEdgeList(edge, list != null);
            GetEdgeData(edge).Value = list;
        }
        /// <summary>
        /// Getters such as this one first map an edge that IH reports as reverse back through G,
        /// but the setters store on the edge they are given. A value set on a reverse edge is
        /// therefore not seen by these getters.
        /// </summary>
        public De GetEdgeList(Dp edge) {
            if (embedding.IH(edge)) {
                edge = embedding.G(edge);
            }
            if (HasEdgeList(edge)) {
                return (De)GetEdgeData(edge).Value;
            }
            return null;
        }
        public void SetPartnerEdge(Dp edge, Dp partner) {
            GetEdgeData(edge).Partner = partner;
        }
        public Dp GetPartnerEdge(Dp edge) {
            if (embedding.IH(edge)) {
                edge = embedding.G(edge);
            }
            return GetEdgeData(edge).Partner;
        }
        /// <summary>
        /// The partner is looked up on the normalized edge, and GetEdgeList normalizes the partner
        /// again. The result is null when no partner was stored or the partner has no list.
        /// </summary>
        public De GetPartnerEdgeList(Dp edge) {
            if (embedding.IH(edge)) {
                edge = embedding.G(edge);
            }
            Dp partner = GetPartnerEdge(edge);
            if (partner == null) {
                return null;
            }
            return GetEdgeList(partner);
        }
        /// <summary>
        /// This reads the list cell stored by SetListCell and steps from it with F. It yields null
        /// if no cell was stored or F gives no cell.
        /// </summary>
        public Dp GetNextListEdge(Dp edge) {
            if (embedding.IH(edge)) {
                edge = embedding.G(edge);
            }
            nC cell = GetEdgeData(edge).Cell;
            if (cell == null) {
                return null;
            }
            cell = cell.F();
            if (cell == null) {
                return null;
            }
            return (Dp)cell.I;
        }
        /// <summary>
        /// This works the same as GetNextListEdge but steps from the stored cell with h.
        /// </summary>
        public Dp GetPreviousListEdge(Dp edge) {
            if (embedding.IH(edge)) {
                edge = embedding.G(edge);
            }
            nC cell = GetEdgeData(edge).Cell;
            if (cell == null) {
                return null;
            }
            cell = cell.h();
            if (cell == null) {
                return null;
            }
            return (Dp)cell.I;
        }
        public void SetCounterpartEdge(Dp edge, Dp counterpart) {
            GetEdgeData(edge).Counterpart = counterpart;
        }
        public Dp GetCounterpartEdge(Dp edge) {
            if (embedding.IH(edge)) {
                edge = embedding.G(edge);
            }
            return GetEdgeData(edge).Counterpart;
        }
        public void SetListCell(Dp edge, nC cell) {
            GetEdgeData(edge).Cell = cell;
        }
        /// <summary>
        /// Unlike most getters, this does not normalize reverse edges; it reads the record of
        /// exactly the edge passed.
        /// </summary>
        public nC GetListCell(Dp edge) {
            return GetEdgeData(edge).Cell;
        }
        /// <summary>
        /// The value read from G is discarded. A new edge is made with graph.U on the same two
        /// endpoints, linked to the original through v, and passed to S.
        /// </summary>
        public Dp CreateReverseEdge(Dp edge) {
            Dp reverse = embedding.G(edge);
            reverse = graph.U(edge.A, edge.d);
            embedding.v(edge, reverse);
            embedding.S(reverse);
            return reverse;
        }
        /// <summary>
        /// Successor used while walking a face. The target's inner list is used when the target's
        /// tree node is the parent of the source's, and its outer list otherwise. The edge after
        /// the reverse edge in that list is the next one on the face.
        /// </summary>
        public Dp GetNextFaceEdge(Dp edge) {
            // Both tree nodes come from ClusterTree.GetTreeNode. The list chosen is always one of
            // edge.A's, and which one depends on whether edge.A's tree node equals iv() of
            // edge.d's tree node.
            niT sourceTreeNode = tree.GetTreeNode(edge.A);
            niT targetTreeNode = tree.GetTreeNode(edge.d);
            Dp reverse = embedding.G(edge);
            De edges;
            if (sourceTreeNode == targetTreeNode.iv()) {
                edges = this.GetInnerEdges(edge.A);
            } else {
                edges = this.GetOuterEdges(edge.A);
            }
            // The returned edge is the one held in the cell that d gives for the cell W finds for
            // reverse in the chosen list.
            Dp next = (Dp)edges.d(edges.W(reverse)).I;
            return next;
        }
        /// <summary>
        /// The Processed, Visited, Inserted, Dummy and Removed flags are only ever set to true
        /// here. Once raised, they stay raised for the life of the edge's record.
        /// </summary>
        public void MarkProcessed(Dp edge) {
            GetEdgeData(edge).Processed = true;
        }
        public bool IsProcessed(Dp edge) {
            return GetEdgeData(edge).Processed;
        }
        public void MarkVisited(Dp edge) {
            GetEdgeData(edge).Visited = true;
        }
        public bool IsVisited(Dp edge) {
            return GetEdgeData(edge).Visited;
        }
        public void MarkInserted(Dp edge) {
            GetEdgeData(edge).Inserted = true;
        }
        public bool IsInserted(Dp edge) {
            return GetEdgeData(edge).Inserted;
        }
        public void MarkDummy(Dp edge) {
            GetEdgeData(edge).Dummy = true;
        }
        public bool IsDummy(Dp edge) {
            return GetEdgeData(edge).Dummy;
        }
        public void MarkRemoved(Dp edge) {
            GetEdgeData(edge).Removed = true;
        }
        public bool IsRemoved(Dp edge) {
            return GetEdgeData(edge).Removed;
        }
        public void SetHasEdgeList(Dp edge, bool value) {
            GetEdgeData(edge).HasEdgeList = value;
        }
        public bool HasEdgeList(Dp edge) {
            return GetEdgeData(edge).HasEdgeList;
        }
        public void SetHasAssociatedEdge(Dp edge, bool value) {
            GetEdgeData(edge).HasAssociatedEdge = value;
        }
        public bool HasAssociatedEdge(Dp edge) {
            return GetEdgeData(edge).HasAssociatedEdge;
        }
        /// <summary>
        /// A null associated edge clears the flag, so GetAssociatedEdge then returns null. This
        /// setter shares the Value slot with the edge and segment lists.
        /// </summary>
        public void SetAssociatedEdge(Dp edge, Dp associated) {
            GetEdgeData(edge).HasAssociatedEdge = associated != null;
            GetEdgeData(edge).Value = associated;
        }
        public Dp GetAssociatedEdge(Dp edge) {
            if (!GetEdgeData(edge).HasAssociatedEdge) {
                return null;
            }
            return (Dp)GetEdgeData(edge).Value;
        }
        public void SetHasSegmentList(Dp edge, bool value) {
            GetEdgeData(edge).HasSegmentList = value;
        }
        public bool HasSegmentList(Dp edge) {
            return GetEdgeData(edge).HasSegmentList;
        }
        /// <summary>
        /// Storing a list overwrites Value, which SetEdgeList and SetAssociatedEdge also use. Only
        /// the HasSegmentList flag is updated.
        /// </summary>
        public void SetSegmentList(Dp edge, De list) {
            GetEdgeData(edge).HasSegmentList = list != null;
            GetEdgeData(edge).Value = list;
        }
        public De GetSegmentList(Dp edge) {
            if (!GetEdgeData(edge).HasSegmentList) {
                return null;
            }
            return (De)GetEdgeData(edge).Value;
        }
        /// <summary>
        /// The counter starts at 0 in a new record and has no bounds. For example, decrementing a
        /// fresh edge once gives -1.
        /// </summary>
        public void IncrementCounter(Dp edge) {
            GetEdgeData(edge).Counter++;
        }
        public void DecrementCounter(Dp edge) {
            GetEdgeData(edge).Counter--;
        }
        public void SetCounter(Dp edge, int value) {
            GetEdgeData(edge).Counter = value;
        }
        public int GetCounter(Dp edge) {
            return GetEdgeData(edge).Counter;
        }
        /// <summary>
        /// Records are created and stored with U on first access. Later calls then mutate the same
        /// object, which is why the mark and set methods need no explicit write-back.
        /// </summary>
        private EdgeData GetEdgeData(Dp edge) {
            EdgeData data = (EdgeData)edgeData.l(edge);
            if (data == null) {
                data = CreateEdgeData();
                edgeData.U(edge, data);
            }
            return data;
        }
        private EdgeData CreateEdgeData() {
            return new EdgeData();
        }
        /// <summary>
        /// A fresh node gets empty inner and outer lists from GetNodeData. However, SetOuterEdges
        /// and SetInnerEdges can store null, and then the insert and remove helpers fail on the
        /// null list.
        /// </summary>
        public De GetOuterEdges(DH node) {
            return GetNodeData(node).OuterEdges;
        }
        public void SetOuterEdges(DH node, De edges) {
            GetNodeData(node).OuterEdges = edges;
        }
        public void RemoveOuterEdge(DH node, Dp edge) {
            De edges = this.GetOuterEdges(node);
            edges.Remove(edge);
        }
        /// <summary>
        /// This looks up existing's cell in the outer list with W and passes it to k together with
        /// the new edge. InsertOuterEdgeBefore does the same with E.
        /// </summary>
        public void InsertOuterEdgeAfter(DH node, Dp existing, Dp edge) {
            De edges = this.GetOuterEdges(node);
            edges.k(edge, edges.W(existing));
        }
        public void InsertOuterEdgeBefore(DH node, Dp existing, Dp edge) {
            De edges = this.GetOuterEdges(node);
            edges.E(edge, edges.W(existing));
        }
        /// <summary>
        /// The new edge is inserted using existing's cell before existing is removed. That cell is
        /// still valid at that point, so the new edge takes the old one's place.
        /// </summary>
        public void ReplaceOuterEdge(DH node, Dp existing, Dp edge) {
            De edges = this.GetOuterEdges(node);
            edges.k(edge, edges.W(existing));
            edges.Remove(existing);
        }
        public De GetInnerEdges(DH node) {
            return GetNodeData(node).InnerEdges;
        }
        public void SetInnerEdges(DH node, De edges) {
            GetNodeData(node).InnerEdges = edges;
        }
        public void RemoveInnerEdge(DH node, Dp edge) {
            De edges = this.GetInnerEdges(node);
            edges.Remove(edge);
        }
        public void InsertInnerEdgeAfter(DH node, Dp existing, Dp edge) {
            De edges = this.GetInnerEdges(node);
            edges.k(edge, edges.W(existing));
        }
        public void InsertInnerEdgeBefore(DH node, Dp existing, Dp edge) {
            De edges = this.GetInnerEdges(node);
            edges.E(edge, edges.W(existing));
        }
        /// <summary>
        /// This is the inner-list counterpart of ReplaceOuterEdge and uses the same
        /// insert-then-remove order.
        /// </summary>
        public void ReplaceInnerEdge(DH node, Dp existing, Dp edge) {
            De edges = this.GetInnerEdges(node);
            edges.k(edge, edges.W(existing));
            edges.Remove(existing);
        }
        /// <summary>
        /// Node states use three codes: 0 unvisited, which every new record starts at; 1 open; and
        /// 2 closed. GetNodeState exposes the raw code.
        /// </summary>
        public void MarkNodeOpen(DH node) {
            GetNodeData(node).State = 1;
        }
        public bool IsNodeOpen(DH node) {
            return GetNodeData(node).State == 1;
        }
        public bool IsNodeUnvisited(DH node) {
            return GetNodeData(node).State == 0;
        }
        public void MarkNodeClosed(DH node) {
            GetNodeData(node).State = 2;
        }
        public bool IsNodeClosed(DH node) {
            return GetNodeData(node).State == 2;
        }
        public int GetNodeState(DH node) {
            return GetNodeData(node).State;
        }
        public void SetNodeEdgeList(DH node, De edges) {
            GetNodeData(node).EdgeList = edges;
        }
        public De GetNodeEdgeList(DH node) {
            return GetNodeData(node).EdgeList;
        }
        /// <summary>
        /// A new node record starts with two empty lists, state 0 and no edge list, and is stored
        /// with U before being returned.
        /// </summary>
        private NodeData GetNodeData(DH node) {
            NodeData data = (NodeData)nodeData.l(node);
            if (data == null) {
                data = new NodeData();
                data.InnerEdges = new De();
                data.OuterEdges = new De();
                data.State = 0;
                data.EdgeList = null;
                nodeData.U(node, data);
            }
            return data;
        }
        /// <summary>
        /// This visits every node of the graph in the order Eu yields and reclassifies each one.
        /// </summary>
        public void ClassifyAllEdges() {
            DM nodes = graph.Eu();
            while (true) {
                if (!nodes.r) {
                    break;
                }
                this.ClassifyEdges(nodes.c);
                nodes.e();
            }
        }
        /// <summary>
        /// Both lists are cleared first, so rerunning this method rebuilds them instead of
        /// appending duplicates. An edge goes to the inner list when node's tree node equals iv()
        /// of the tree node of that edge's A. Otherwise it goes to the outer list. Within each
        /// list, edges keep the order WM yields.
        /// </summary>
        public void ClassifyEdges(DH node) {
            De outer = this.GetOuterEdges(node);
            outer.Clear();
            De inner = this.GetInnerEdges(node);
            inner.Clear();
            Di edges = node.WM();
            while (edges.r) {
                DH source = edges.T.A;
                niT sourceTreeNode = tree.GetTreeNode(source);
                niT nodeTreeNode = tree.GetTreeNode(node);
                if (nodeTreeNode == sourceTreeNode.iv()) {
                    inner.U(edges.T);
                } else {
                    outer.U(edges.T);
                }
                edges.e();
            }
        }
        public void SortAllEdges() {
            DM nodes = graph.Eu();
            while (true) {
                if (!nodes.r) {
                    break;
                }
                this.SortEdges(nodes.c);
                nodes.e();
            }
        }
        /// <summary>
        /// Inner edges come before outer edges in the combined order, which the comparer then
        /// imposes on node through G. For example, inner [e1, e2] and outer [e3] give the order e1,
        /// e2, e3. Classification must run first, or both lists are empty.
        /// </summary>
        public void SortEdges(DH node) {
            De order = new De();
            order.f((ng)this.GetInnerEdges(node).u());
            order.f((ng)this.GetOuterEdges(node).u());
            node.G(new EdgeOrderComparer(order));
        }
        /// <summary>
        /// The old face is removed from bux, and two faces are traced from edge and from its
        /// reverse. One visited array, sized by graph.P, is shared by both walks.
        /// </summary>
        public nif[] ReplaceFace(nif face, Dp edge) {
            embedding.bux.Remove(face);
            nif[] faces = new nif[2];
            bool[] visited = new bool[graph.P];
            faces[0] = ((nfV)embedding).Dg(edge, faceEdgeSuccessor, visited);
            faces[1] = ((nfV)embedding).Dg(GetReverseEdge(edge), faceEdgeSuccessor, visited);
            return faces;
        }
        /// <summary>
        /// The edge is turned so that it starts at the node. From that edge's cell in the node's
        /// outer list, the next cell gives the reverse of the first edge, and the cell two steps
        /// further gives the second edge.
        /// </summary>
        public nif[] SplitFace(nif face, Dp edge, DH node) {
            Dp outgoing = edge;
            if (edge.A == node) {
                outgoing = GetReverseEdge(edge);
            }
            De outer = this.GetOuterEdges(node);
            nC cell = outer.W(outgoing);
            // Name the cells reached by repeated d from outgoing's cell c1, c2 and c3. Then first
            // is the reverse of c1's edge and second is c3's edge.
            cell = outer.d(cell);
            Dp first = GetReverseEdge((Dp)cell.I);
            cell = outer.d(outer.d(cell));
            Dp second = (Dp)cell.I;
            Dp match = null;
            // The face is walked with r, so match holds the last edge examined when no edge
            // satisfies the test.
            Di faceEdges = face.r();
            // This searches the face for an edge that runs from the second edge's target to the
            // first edge's source.
            while (faceEdges.r) {
                match = faceEdges.T;
                if (match.d == second.A && match.A == first.d) {
                    break;
                }
                faceEdges.e();
            }
            if (match == null) {
                // A failed search is reported through nCX.G, and the method then continues.
                nCX.G(DH.NE.E('\u009D', '\u008D'), "Error in splitFace!", 4, 6);
            }
            // The reverse of the matched edge names the neighbouring face. That face receives
            // first and second through d, and both edges are assigned to it with sl before the old
            // face is replaced.
            match = GetReverseEdge(match);
            nif matchFace = GetFace(match);
            matchFace.d(match, first, second);
            ((nfV)embedding).sl(first, matchFace);
            ((nfV)embedding).sl(second, matchFace);
            return this.ReplaceFace(face, edge);
        }
        /// <summary>
        /// This is a diagnostic dump that prints each node followed by its WM edges, one
        /// tab-indented line per edge.
        /// </summary>
        public void PrintNodeEdges() {
            DM nodes = graph.Eu();
            while (nodes.r) {
                DH node = nodes.c;
                nCX.G(DH.NE.E('ͫ', 'ͻ'), nUj.A<object, object, object>("\nNode [", node, "]: ", 'ʒ', '˷'), 334, 332);
                Di edges = node.WM();
                while (edges.r) {
                    DH.NE.E(']', 'M').WriteLine("\t" + edges.T);
                    edges.e();
                }
                nodes.e();
            }
        }
        /// <summary>
        /// For each node, this prints the inner list and then the outer list in their stored order,
        /// each edge beside its partner.
        /// </summary>
        public void PrintEdgeOrders() {
            nCX.G(DH.NE.E('±', '¡'), "\nEdgeorders: \n-----------", 647, 645);
            DM nodes = graph.Eu();
            while (true) {
                if (!nodes.r) {
                    break;
                }
                DH node = nodes.c;
                nCX.G(DH.NE.E('Ą', 'Ĕ'), nUj.A<object, object, object>("\nNode [", node, "]: ", 'ł', 'ħ'), 642, 640);
                DH.NE.E('ϟ', 'Ϗ').WriteLine("Inner edges: ");
                PrintEdges(this.GetInnerEdges(node));
                Console.Out.WriteLine("Outer edges: ");
                PrintEdges(this.GetOuterEdges(node));
                nodes.e();
            }
        }
        /// <summary>
        /// This is like PrintNodeEdges, but each edge line also shows the partner edge, which is
        /// read through the reverse-normalizing getter.
        /// </summary>
        public void PrintOutEdges() {
            DM nodes = graph.Eu();
            while (nodes.r) {
                DH node = nodes.c;
                nCX.G(DH.NE.E('ɕ', 'Ʌ'), nUj.A<object, object, object>("\nNode [", node, "]: ", 'ŏ', 'Ī'), 542, 540);
                nCX.G(DH.NE.E('h', 'x'), "Outedges: ", 402, 400);
                Di edges = node.WM();
                while (edges.r) {
                    TextWriter writer = DH.NE.E('Ϋ', 'λ');
                    writer.WriteLine("\t" + edges.T + "\t" + GetPartnerEdge(edges.T));
                    edges.e();
                }
                nodes.e();
            }
        }
        /// <summary>
        /// Each line holds the edge, a tab, and its partner from GetPartnerEdge, which is null when
        /// none is stored.
        /// </summary>
        private void PrintEdges(De edges) {
            Di cursor = edges.u();
            while (true) {
                if (!cursor.r) {
                    break;
                }
                DH.NE.E('\u00A0', '°').WriteLine(nUj.A<object, object, object>(cursor.T, "\t", GetPartnerEdge(cursor.T), 'ȉ', 'ɬ'));
                cursor.e();
            }
        }
        /// <summary>
        /// This prints one line for each face yielded by the embedding's t().
        /// </summary>
        public void PrintFaces() {
            nCX.G(DH.NE.E('˴', 'ˤ'), "\nFaces: \n------", 804, 806);
            nsz faces = embedding.t();
            while (true) {
                if (!faces.r) {
                    break;
                }
                DH.NE.E('̌', '̜').WriteLine((object)faces.hd());
                faces.e();
            }
        }
        /// <summary>
        /// This adapter lets the embedding ask for the next face edge through nOw.es, answered by
        /// the owner's GetNextFaceEdge.
        /// </summary>
        private sealed class FaceEdgeSuccessor : nOw {
            private readonly ClusterEmbeddingData owner;
            
            public FaceEdgeSuccessor(ClusterEmbeddingData owner) {
                this.owner = owner;
            }
            
            public Dp es(Dp edge) {
                return owner.GetNextFaceEdge(edge);
            }
        }
        /// <summary>
        /// Value holds whichever of the edge list, associated edge or segment list was last set.
        /// The three Has flags record which kinds were stored, and they can disagree with the
        /// current contents of Value.
        /// </summary>
        private sealed class EdgeData : nfV.ATb {
            internal object Value;
            internal Dp Partner;
            internal Dp Counterpart;
            internal nC Cell;
            internal bool Processed;
            internal bool Visited;
            internal bool Inserted;
            internal bool Dummy;
            internal bool Removed;
            internal bool HasEdgeList;
            internal bool HasAssociatedEdge;
            internal bool HasSegmentList;
            internal int Counter;
            public EdgeData() {
            }
        }
        /// <summary>
        /// State uses the codes 0, 1 and 2 described at MarkNodeOpen.
        /// </summary>
        private sealed class NodeData {
            internal int State;
            internal De InnerEdges;
            internal De OuterEdges;
            internal De EdgeList;
            public NodeData() {
            }
        }
        /// <summary>
        /// Edges are ordered by their position in the combined inner-then-outer list. Each
        /// comparison calls IndexOf twice, so the cost grows with the list length.
        /// </summary>
        internal sealed class EdgeOrderComparer : IComparer {
            private readonly De order;
            
            internal EdgeOrderComparer(De order) {
                this.order = order;
            }
            
            public int Compare(object first, object second) {
                Dp firstEdge = (Dp)first;
                Dp secondEdge = (Dp)second;
                // Both positions are passed to nz.m. Two edges at the same position, such as the
                // same edge compared with itself, get equal indexes.
                return nz.m(order.IndexOf(firstEdge), order.IndexOf(secondEdge));
            }
        }
    }
    /// <summary>
    /// Tree nodes for graph nodes live in treeNodes, which is filled by CreateTreeNode and
    /// Register. GetTreeNode reads that map back for the edge classification and the face walk.
    /// </summary>
    internal sealed class ClusterTree : nOM {
        protected Graph graph;
        protected pD treeNodes;
        public ClusterTree() : base() {
            this.treeNodes = new ps();
        }
        
        public ClusterTree(Graph graph) : this() {
            Graph = graph;
        }
        
        public void Prepare() {
        }
        
        public niM CreateChild(niM parent, DH node) {
            return CreateTreeNode(parent, null, node);
        }
        
        /// <summary>
        /// Only a non-null graph node is registered, so a tree node made without one, such as the
        /// placeholder root, cannot be found through GetTreeNode.
        /// </summary>
        public niM CreateTreeNode(niM parent, nH data, DH node) {
            niM treeNode = new niM(parent, data, node);
            if (node != null) {
                Register(node, treeNode);
            }
            return treeNode;
        }
        
        public void ClearRoot() {
            S = null;
        }
        
        public void Complete() {
        }
        
        public Graph Graph {
            set {
                graph = value;
            }
        }
        
        /// <summary>
        /// A null root is replaced by a fresh tree node with no parent, data or graph node, so S is
        /// not left null by this method; ClearRoot does set it to null.
        /// </summary>
        public void SetRoot(niM root) {
            if (root == null) {
                S = CreateTreeNode(null, null, null);
                return;
            }
            S = root;
        }
        
        /// <summary>
        /// Registering the same graph node again passes the new tree node to B under the same key.
        /// </summary>
        public void Register(DH node, niM treeNode) {
            this.treeNodes.B(node, treeNode);
        }
        
        public niM GetTreeNode(DH node) {
            return (niM)this.treeNodes.nX(node);
        }
        
        public DH GetNode(niM treeNode) {
            return treeNode.a();
        }
        
        public override string ToString() {
            return niy.P(this);
        }
        
        public void CheckNodes() {
            DV cursor = ((Dy)this.treeNodes.nX()).n();
            for (; cursor.J; cursor.s()) {
                DH node = (DH)cursor.i();
                if (node.d != null) {
                    continue;
                }
            }
        }
    }
    /// <summary>
    /// This layout stage delegates nR to its base and numbers nodes by group membership through
    /// AssignGroupComponents.
    /// </summary>
    public class GroupComponentStage : aT {
        private Oj grouping;
        private Xp helper;
        
        public GroupComponentStage(sp coreLayouter) : base(coreLayouter) {
            helper = new Xp();
        }
        
        public GroupComponentStage() {
            helper = new Xp();
        }
        
        public override bool nR(pn graph) {
            return base.nR(graph);
        }
        
        /// <summary>
        /// Every node is first set to -1, meaning unassigned. Each top-level node that passes
        /// grouping.I and both S checks then starts a component. A final pass with a null group
        /// node catches children of that group not yet labelled. The count grows only when a pass
        /// labels at least one node, so numbers stay consecutive. For example, if the second
        /// qualifying group labels nothing, the next one reuses its number.
        /// </summary>
        protected virtual int AssignGroupComponents(pn graph, DC componentMap) {
            DO topLevelNodes = grouping.t(grouping.G);
            topLevelNodes.h();
            DM nodes = graph.Eu();
            while (nodes.r) {
                componentMap.g(nodes.c, -1);
                nodes.e();
            }
            int componentCount = 0;
            DM cursor = topLevelNodes.P();
            while (cursor.r) {
                DH node = cursor.c;
                if (grouping.I(node) && grouping.P(node).S && grouping.m(node).S) {
                    if (AssignComponent(graph, node, componentMap, componentCount) > 0) {
                        componentCount++;
                    }
                }
                cursor.e();
            }
            if (AssignComponent(graph, null, componentMap, componentCount) > 0) {
                componentCount++;
            }
            return componentCount;
        }
        
        /// <summary>
        /// Children come from grouping.u(groupNode), and only nodes still below 0 are labelled, so
        /// each node keeps the first component that reaches it. When grouping.I holds for a child,
        /// the walk recurses into it. For example, group G with children a and b, where b has child
        /// c, labels a, b and c with the same number and returns 3.
        /// </summary>
        internal virtual int AssignComponent(Graph graph, DH groupNode, DC componentMap, int component) {
            int count = 0;
            DM children = grouping.u(groupNode).P();
            while (children.r) {
                DH child = children.c;
                if (componentMap.R(child) < 0) {
                    componentMap.g(child, component);
                    count++;
                    if (grouping.I(child)) {
                        count += AssignComponent(graph, child, componentMap, component);
                    }
                }
                children.e();
            }
            return count;
        }
    }
}

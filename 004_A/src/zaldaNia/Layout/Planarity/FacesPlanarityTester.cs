/*
 * Builds and checks a combinatorial planar embedding of a graph, where each directed edge is
 * paired with a reverse edge and the out-edge order at each node is the rotation. Per-edge data
 * (reverse edge, face, inserted flag) is created lazily in an edge map and shared by every method
 * here. Reverse pairs must be set for each edge before calcFaces, because face tracing follows an
 * edge's reverse and then takes the next out-edge in cyclic order. IsPlanar checks the resulting
 * faces for consistency and computes the genus with Euler's formula, and finish deletes the
 * inserted reverse edges and disposes the edge map.
 */
using System;
using System.Text;
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Planarity
{
	/// <summary>
	/// Planar embedding of a graph: every edge has a reverse edge and
	/// belongs to exactly one face.
	/// </summary>
    class FacesPlanarityTester
    {
        /// <summary>
        /// createReverse adds edges to this graph and finish removes them again.
        /// </summary>
        protected zaldaNia.jalsaTro.Algorithms.Graph networkInstance;
        /// <summary>
        /// calcFaces replaces this list with a new one, so earlier face objects drop out of it.
        /// </summary>
        public FaceList mdFaceList;
        protected Face outerFace;
        /// <summary>
        /// The default provider forwards to nextFaceEdge, which makes calcFaces() trace faces using
        /// the rotation order.
        /// </summary>
        private readonly INextEdgeProvider nextFaceEdgeProvider;

        public FacesPlanarityTester(zaldaNia.jalsaTro.Algorithms.Graph pGraph)
        {
            nextFaceEdgeProvider = new NextFaceEdgeProvider(this);
            networkInstance = pGraph;
            // The map must exist before any getData call, and finish disposes it.
            edgeDataMap = pGraph.CreateEdgeMap();
            mdFaceList = new FaceList();
        }

        /// <summary>
        /// Gets the graph instance
        /// </summary>
        public virtual zaldaNia.jalsaTro.Algorithms.Graph Graph
        {
            get
            {
                return networkInstance;
            }
        }

        /// <summary>
        /// Creates the reverse edge of the specified edge and marks it as inserted.
        /// </summary>
        public virtual Edge createReverse(Edge edge)
        {
            // The new edge runs from target to source. Flagging it as post lets finish delete it
            // later without touching the original edges.
            Edge reverse = networkInstance.CreateEdge(edge.Target, edge.Source);
            setReverse(edge, reverse);
            this.getData(reverse).setPost(true);
            return reverse;
        }

        /// <summary>
        /// Makes the two specified edges reverse edges of each other.
        /// </summary>
        public virtual void setReverse(Edge edge, Edge reverse) {
            // Both sides are set so getReverse works from either edge of the pair.
            getData(edge).setReverse(reverse);
            getData(reverse).setReverse(edge);
        }

        /// <summary>
        /// Returns the reverse edge of the specified edge.
        /// </summary>
        public virtual Edge getReverse(Edge edge)
        {
            // An edge that was never paired gets fresh data from getData, so this returns null.
            return getData(edge).getReverse();
        }

        /// <summary>
        /// Gets or sets the outer <see cref="Face"/> of this embedding.
        /// </summary>
        public virtual Face OuterFace
        {
            get
            {
                return outerFace;
            }
            set
            {
                outerFace = value;
            }
        }

        /// <summary>
        /// Returns the face the specified edge belongs to.
        /// </summary>
        public virtual Face getFace(Edge edge)
        {
            // This is null until calcFaces or setFace has assigned a face.
            return getData(edge).getFace();
        }

        public virtual void setFace(Edge edge, Face face)
        {
            getData(edge).setFace(face);
        }

        public virtual void calcEmbedding()
        {
            PlanarEmbedder embedder = new PlanarEmbedder(this);
            // The embedder receives this tester, and Cleanup is called only after Run returns.
            embedder.Run();
            embedder.Cleanup();
        }

        public virtual void calcFaces()
        {
            calcFaces(nextFaceEdgeProvider);
        }

        /// <summary>
        /// Rebuilds all faces by walking along the edges given by the specified provider.
        /// </summary>
        public virtual void calcFaces(INextEdgeProvider provider)
        {
            // The list is reset first, so a graph with no edges ends up with an empty face list.
            mdFaceList = new FaceList();
            if (networkInstance.EdgeCount == 0) {
                return;
            }
            // The flags are indexed by edge.Index, so indices are expected to fall in
            // 0..EdgeCount-1.
            bool[] marked = new bool[networkInstance.EdgeCount];
            EdgeCursor edges = networkInstance.GetEdgeCursor();
            while (edges.Ok) {
                Edge edge = edges.Edge;
                // Only unmarked edges start a walk, so once a face has been traced none of its
                // edges start another one.
                if (!marked[edge.Index])
                    buildFace(edge, provider, marked);
                edges.Next();
            }
            // The outer face is cleared because any previously chosen face is no longer in the new
            // list.
            OuterFace = null;
        }

        /// <summary>
        /// Follows provider successors from start until the walk comes back to start. With
        /// successors e1→e2→e3→e1 it yields the face [e1, e2, e3]. Reaching a marked edge other
        /// than start means two walks overlap, so the method throws; the edges already visited keep
        /// their face assignment, but the face is not added to the list.
        /// </summary>
        public virtual Face buildFace(Edge start, INextEdgeProvider provider, bool[] marked)
        {
            Face face = new Face();
            Edge edge = start;
            bool open = true;
            while (open) {
                face.Add(edge);
                getData(edge).setFace(face);
                marked[edge.Index] = true;
                Edge next = provider.GetNextEdge(edge);
                if (marked[next.Index]) {
                    if (next != start)
                        throw new Exception("Graph is not Planar !");
                    open = false;
                }
                edge = next;
            }
            mdFaceList.Add(face);
            return face;
        }

        public virtual IFaceMap createFaceMap()
        {
            return new FaceMap();
        }

        /// <summary>
        /// The cast requires that the map came from createFaceMap.
        /// </summary>
        public virtual void disposeFaceMap(IFaceMap map)
        {
            ((FaceMap)map).Release();
        }

        /// <summary>
        /// Checks whether the embedding is consistent and planar.
        /// </summary>
        public virtual bool IsPlanar
        {
            get
            {
                // The checks run in order: no edge in two faces, every edge in a face, each face a
                // closed chain, face data agreeing with the face lists, successors following the
                // rotation, and genus zero. The first failure returns false.
                YDebug.Write(this, 0, "Planarity Check....");

                zaldaNia.jalsaTro.Algorithms.Graph g = this.Graph;
                bool[] visited = new bool[g.EdgeCount];
                for (int i = 0; i < g.EdgeCount; i++) {
                    visited[i] = false;
                }

                IFaceCursor fc = faceCursor();
                while (fc.Ok) {
                    EdgeCursor edges = fc.Face.GetEdgeCursor();
                    while (edges.Ok) {
                        Edge edge = edges.Edge;
                        if (visited[edge.Index]) {
                            YDebug.Write("Edge " + edge + " is in two faces !");
                            return false;
                        }
                        visited[edge.Index] = true;
                        edges.Next();
                    }
                    fc.Next();
                }

                // The graph's own edges are scanned so that edges left out of every face are
                // caught.
                EdgeCursor allEdges = networkInstance.GetEdgeCursor();
                while (allEdges.Ok) {
                    if (!visited[allEdges.Edge.Index]) {
                        YDebug.Write("Edge " + allEdges.Edge + " is in no face !");
                        return false;
                    }
                    allEdges.Next();
                }

                fc = faceCursor();
                while (fc.Ok) {
                    // One array is reused for every pair, and GetPair overwrites both slots.
                    Edge[] pair = new Edge[2];
                    EdgePairCursor pairs = fc.Face.GetEdgePairCursor();
                    while (pairs.Ok) {
                        pairs.GetPair(pair);
                        // Consecutive edges must join head to tail, for example (u→v, v→w).
                        if (pair[0].Target != pair[1].Source) {
                            YDebug.Write("Face is not a cycle: " + fc.Face);
                            return false;
                        }
                        pairs.Next();
                    }
                    fc.Next();
                }

                fc = faceCursor();
                while (fc.Ok) {
                    Face f = fc.Face;
                    EdgeCursor ec = f.GetEdgeCursor();
                    while (ec.Ok) {
                        // The face stored in an edge's data has to be the same object as the list
                        // it sits in.
                        if (getFace(ec.Edge) != f) {
                            YDebug.Write("Edge " + ec.Edge + " belongs to wrong face!");
                            return false;
                        }
                        ec.Next();
                    }
                    fc.Next();
                }

                // For consecutive face edges (e, f), f must follow reverse(e) in the cyclic
                // out-edge order at e's target, which is exactly the rule nextFaceEdge uses to
                // build faces.
                fc = faceCursor();
                while (fc.Ok) {
                    EdgeCursor ec = fc.Face.GetEdgeCursor();
                    while (ec.Ok) {
                        Edge edge = ec.Edge;
                        // CyclicNext wraps from the last edge to the first, so the last edge is
                        // compared with the first. CyclicPrev moves the cursor back so that Next
                        // continues from the right place.
                        ec.CyclicNext();
                        Edge following = ec.Edge;
                        ec.CyclicPrev();
                        Edge reverse = getReverse(edge);
                        if (cyclicNextEdge(reverse) != following) {
                            YDebug.Write("Edge " + edge + " in wrong order !");
                            return false;
                        }
                        ec.Next();
                    }
                    fc.Next();
                }

                int nodeCount = g.NodeCount;
                // Every undirected edge appears here as a reverse pair, which is why it is halved
                // below.
                int edgeCount = g.EdgeCount;
                int faceCount = faceCursor().Size;
                int componentCount = GraphConnectivity.ConnectedComponents(g).Length;
                int isolatedCount = 0;
                NodeCursor nodes = g.GetNodeCursor();
                while (nodes.Ok) {
                    if (nodes.Node.Degree == 0)
                        isolatedCount++;
                    nodes.Next();
                }

                // Summing V − E + F = 2 − 2g over the components gives g = (E + 2C − V − F) / 2.
                // An isolated node has no face, so subtracting it cancels its component term. For
                // a triangle with both directions: 6/2 + 2·1 − 3 − 0 − 2 = 0, so the genus is 0.
                int genus = (edgeCount / 2 + 2 * componentCount - nodeCount - isolatedCount - faceCount) / 2;

                if (genus != 0) {
                    YDebug.Write("genus ==  " + genus);
                    return false;
                }
                else
                    return true;
            }
        }

        /// <summary>
        /// Removes all inserted edges and releases the edge data.
        /// </summary>
        public virtual void finish() {
            // Only edges flagged as post are removed, which leaves the input edges in place.
            EdgeCursor edges = networkInstance.GetEdgeCursor();
            while (edges.Ok) {
                Edge edge = edges.Edge;
                if (isPost(edge))
                    networkInstance.RemoveEdge(edge);
                edges.Next();
            }
            networkInstance.DisposeEdgeMap(edgeDataMap);
        }

        /// <summary>
        /// Whether the outer face is one of the faces of this embedding.
        /// </summary>
        public virtual bool ContainsOuterFace
        {
            get
            {
                // The comparison is by reference, and without an outer face the answer is false.
                if (OuterFace == null) {
                    return false;
                }
                Face face = OuterFace;
                bool found = false;
                IFaceCursor fc = faceCursor();
                while (fc.Ok) {
                    if (face == fc.Face) {
                        found = true;
                    }
                    fc.Next();
                }
                return found;
            }
        }
		
        public override String ToString()
        {
            StringBuilder evlOut = new StringBuilder();
            evlOut.Append("Facelist:\n");
            IFaceCursor fc = faceCursor();
            while (fc.Ok)
            {
                Face m_Face = fc.Face;
                evlOut.Append("Face :");
                // The reference test marks the outer face in the output.
                if (outerFace == m_Face)
                {
                    evlOut.Append("  --> Outer-Face <---");
                }
                evlOut.Append("\n");
                evlOut.Append(m_Face);
                evlOut.Append("\n");

                fc.Next();
            }
            return evlOut.ToString();
        }

        public virtual void setPost(Edge edge) {
            setPost(edge, true);
        }
		
        /// <summary>
        /// Edges passed to setPost(edge) are flagged true, which makes finish remove them.
        /// </summary>
        public virtual void setPost(Edge edge, bool value) {
            getData(edge).setPost(value);
        }
		
        public virtual bool isPost(Edge edge) {
            return getData(edge).isPost();
        }

        /// <summary>
        /// Prints the out-edges of each node in stored order, the same order cyclicNextEdge treats
        /// as the rotation.
        /// </summary>
        public virtual void showCircularAdjListOrder() {
            YDebug.Write("CIRCULAR OUTEDGE ORDER");
            NodeCursor nodeCursor = networkInstance.GetNodeCursor();
            while (nodeCursor.Ok) {
                YDebug.Write("Node: " + nodeCursor.Node);
                EdgeCursor adjCursor = nodeCursor.Node.GetOutEdgeCursor();
                while (adjCursor.Ok) {
                    YDebug.Write("  edge: " + adjCursor.Edge);
                    adjCursor.Next();
                }
                nodeCursor.Next();
            }
        }
		
        public virtual void showFaces() {
            YDebug.Write("SHOWING FACES");
            IFaceCursor fc = faceCursor();
            while (fc.Ok) {
                YDebug.Write("Face: " + fc.Face);
                fc.Next();
            }
        }

        protected virtual EdgeData getData(Edge edge) 
        {
            // Data is created on first access, so a new edge reads as unpaired, faceless and not
            // post.
            EdgeData data = (EdgeData)edgeDataMap.Get(edge);
            if (data == null) {
                data = createEdgeData();
                edgeDataMap.Set(edge, data);
            }
            return data;
        }
		
        /// <summary>
        /// Subclasses can override this to store extra per-edge data, since getData uses this
        /// factory.
        /// </summary>
        protected virtual EdgeData createEdgeData() 
        {
            return new EdgeData();
        }

        public virtual int faceCount()
        {
            return mdFaceList.Count;
        }
		
        public virtual IFaceCursor faceCursor() {
            return new FaceCursor(mdFaceList);
        }

        /// <summary>
        /// The order wraps around: if a node's out-edges are a, b, c, then the next edge after c is
        /// a.
        /// </summary>
        public virtual Edge cyclicNextEdge(Edge edge) {
            Edge next = edge.NextOutEdge;
            return next != null ? next : edge.Source.FirstOutEdge;
        }
		
        /// <summary>
        /// This is the mirror of cyclicNextEdge and wraps from the first out-edge to the last.
        /// </summary>
        public virtual Edge cyclicPrevEdge(Edge edge) {
            Edge prev = edge.PrevOutEdge;
            return prev != null ? prev : edge.Source.LastOutEdge;
        }

        /// <summary>
        /// For an edge u→v, the reverse is v→u, and the face continues with the out-edge of v that
        /// follows v→u in the rotation. getReverse must not return null here.
        /// </summary>
        protected virtual Edge nextFaceEdge(Edge edge) {
            return cyclicNextEdge(getReverse(edge));
        }

        /// <summary>
        /// maps each edge to its corresponding <see cref="EdgeData" />
        /// </summary>
        private IEdgeMap edgeDataMap;

        /// <summary>
        /// Data stored for each edge of the embedding.
        /// </summary>
        public class EdgeData
        {
            /// <summary>
            /// This is null until setReverse pairs the edge.
            /// </summary>
            private Edge reverse;
            /// <summary>
            /// This is true for edges that createReverse inserted and finish must delete.
            /// </summary>
            private bool post;
            /// <summary>
            /// calcFaces and buildFace overwrite this on every run.
            /// </summary>
            private Face face;

            internal virtual void setReverse(Edge edge) {
                reverse = edge;
            }

            internal virtual Edge getReverse() {
                return reverse;
            }

            internal virtual bool isPost() {
                return post;
            }

            internal virtual void setPost(bool value) {
                post = value;
            }

            internal virtual Face getFace() {
                return face;
            }

            internal virtual void setFace(Face value) {
                face = value;
            }
        }

        /// <summary>
        /// Exposes the protected nextFaceEdge through the provider interface, so calcFaces can take
        /// this rule or a different provider.
        /// </summary>
        private sealed class NextFaceEdgeProvider : INextEdgeProvider
        {
            private readonly FacesPlanarityTester owner;

            public NextFaceEdgeProvider(FacesPlanarityTester owner) {
                this.owner = owner;
            }

            /// <summary>
            /// Each call reads the owner's current edge data, so reverse pairs changed after
            /// construction take effect here.
            /// </summary>
            public Edge GetNextEdge(Edge edge) {
                return owner.nextFaceEdge(edge);
            }
        }

    }
}

/*
 * Keeps a planar embedding on top of a graph. For each edge it stores, in a map taken from the
 * graph, the reverse edge, whether the edge was added, and the face the edge borders. Faces are
 * built by following a successor rule from edge to edge until the walk returns to its start, and
 * each finished face goes into the list P. The default successor takes an edge's reverse and hands
 * it to aa. Embed runs an HWH over this object. RemoveInsertedEdges deletes every edge flagged as
 * added and then passes the map to graph.oX.
 */
namespace E
{
    internal partial class PlaneGraph
    {
        protected zaldaNia.jalsaTro.Algorithms.Graph graph;
        protected HaC outerFace;
        /// <summary>
        /// Edge-to-EdgeInfo store obtained from graph.Rf(); entries are created on first access by
        /// GetInfo, not up front.
        /// </summary>
        private SB edgeInfoMap;
        /// <summary>
        /// Adapter handed to the face walk so that the face successor of an edge is
        /// GetNextFaceEdge.
        /// </summary>
        private readonly HNZ faceSuccessor;
        public PlaneGraph(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            faceSuccessor = new PlaneGraph.FaceSuccessor(this);
            this.graph = graph;
            edgeInfoMap = graph.Rf();
            P = new ai();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual zaldaNia.jalsaTro.Algorithms.Graph GetGraph()
        {
            return graph;
        }
        public virtual HZ CreateReverseEdge(HZ edge)
        {
            // The new edge has the endpoints of the given edge in swapped order, is linked to it
            // both ways and is flagged as inserted, so RemoveInsertedEdges deletes it later.
            HZ reverse = graph.X(edge.L, edge.j);
            SetReverseEdges(edge, reverse);
            GetInfo(reverse).SetInserted(true);
            return reverse;
        }
        public virtual void SetReverseEdges(HZ edge, HZ reverse)
        {
            // Links both directions, so GetReverseEdge is symmetric; an edge that was never linked
            // returns null because EdgeInfo starts with no reverse edge.
            GetInfo(edge).SetReverseEdge(reverse);
            GetInfo(reverse).SetReverseEdge(edge);
        }
        public virtual HZ GetReverseEdge(HZ edge)
        {
            return GetInfo(edge).GetReverseEdge();
        }
        public virtual Haq GetFaces()
        {
            // A new HWB over P is made on each call, so every caller gets its own cursor starting
            // at the first face.
            return new HWB(P);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual HaC GetOuterFace()
        {
            return outerFace;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void SetOuterFace(HaC face)
        {
            outerFace = face;
        }
        public virtual int GetFaceCount()
        {
            return P.i;
        }
        public virtual HaC GetFace(HZ edge)
        {
            // Null until CreateFace or SetFace has assigned a face to this edge.
            return GetInfo(edge).GetFace();
        }
        public virtual void SetFace(HZ edge, HaC face)
        {
            GetInfo(edge).SetFace(face);
        }
        public virtual void Embed()
        {
            // f runs before Fq on the same embedder instance.
            HWH embedder = new HWH(this);
            embedder.f();
            embedder.Fq();
        }
        public virtual void CalculateFaces()
        {
            a(faceSuccessor);
        }
        /// <summary>
        /// Walks from edge through successor, adding each edge to a new face, recording the face on
        /// the edge and marking visited[edge.D], so visited must be longer than every edge's D.
        /// Example: successor gives e1→e2→e3→e1; e1, e2 and e3 are added, the walk reaches e1
        /// again, which is the first edge, and stops. The face is then appended to P.
        /// </summary>
        public virtual HaC CreateFace(HZ edge, HNZ successor, bool[] visited)
        {
            HaC face = new HaC();
            HZ first = edge;
            bool proceed = true;
            while (proceed)
            {
                face.JI(edge);
                GetInfo(edge).SetFace(face);
                visited[edge.D] = true;
                HZ next = successor.@as(edge);
                // Reaching an already visited edge is only allowed when it is the start of this
                // walk; meeting an edge claimed by an earlier face throws instead.
                if (visited[next.D])
                {
                    if (next != first)
                    {
                        throw new System.Exception("Graph is not Planar !");
                    }
                    proceed = false;
                }
                edge = next;
            }
            P.Add(face);
            return face;
        }
        public virtual Hau CreateMarker()
        {
            return new HWS();
        }
        /// <summary>
        /// The cast requires a marker made by CreateMarker; any other Hau type throws
        /// InvalidCastException.
        /// </summary>
        public virtual void DisposeMarker(Hau marker)
        {
            ((HWS)marker).w();
        }
        /// <summary>
        /// Returns edge.X, and when that is null falls back to H of the edge's j endpoint, so
        /// repeated calls wrap around instead of ending.
        /// </summary>
        public virtual HZ GetCyclicNextEdge(HZ edge)
        {
            HZ next = edge.X;
            if (next != null)
            {
                return next;
            }
            return edge.j.H;
        }
        protected virtual HZ GetNextFaceEdge(HZ edge)
        {
            // The next edge on a face is found by taking the reverse edge first, so
            // SetReverseEdges or CreateReverseEdge must have linked every edge before faces are
            // built.
            return aa(GetReverseEdge(edge));
        }
        public virtual void RemoveInsertedEdges()
        {
            SH edges = graph.RC();
            while (edges.m)
            {
                HZ edge = edges.s;
                // Only edges flagged through CreateReverseEdge, MarkInserted or SetInserted(true)
                // are removed.
                if (IsInserted(edge))
                {
                    graph.Q(edge);
                }
                edges.J();
            }
            // Runs after the loop, once every inserted edge is gone, and hands the map obtained in
            // the constructor back to graph.oX.
            graph.oX(edgeInfoMap);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool ContainsOuterFace()
        {
            HaC outer = GetOuterFace();
            // Without an outer face the answer is false; otherwise every face is scanned by
            // reference comparison and the loop does not stop early.
            if (outer != null)
            {
                bool found = false;
                Haq faces = GetFaces();
                while (faces.m)
                {
                    HaC face = faces.hd();
                    if (outer == face)
                    {
                        found = true;
                    }
                    faces.J();
                }
                return found;
            }
            return false;
        }
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("Facelist:\n");
            Haq faces = GetFaces();
            while (faces.m)
            {
                HaC face = faces.hd();
                builder.Append("Face :");
                // Compared by reference with the stored outer face, so only that exact face object
                // gets the tag.
                if (face == outerFace)
                {
                    builder.Append("  --> Outer-Face <---");
                }
                builder.Append("\n");
                builder.Append(face);
                builder.Append("\n");
                faces.J();
            }
            return builder.ToString();
        }
        public virtual void MarkInserted(HZ edge)
        {
            SetInserted(edge, true);
        }
        public virtual void SetInserted(HZ edge, bool inserted)
        {
            GetInfo(edge).SetInserted(inserted);
        }
        public virtual bool IsInserted(HZ edge)
        {
            return GetInfo(edge).IsInserted();
        }
        public virtual void PrintEdgeOrder()
        {
            Sq.i("CIRCULAR OUTEDGE ORDER");
            // Prints each node followed by its out-edges in the order pu() yields them.
            So nodes = graph.Rt();
            while (nodes.m)
            {
                Sq.i("Node: " + nodes.w);
                SH edges = nodes.w.pu();
                while (edges.m)
                {
                    Sq.i("  edge: " + edges.s);
                    edges.J();
                }
                nodes.J();
            }
        }
        public virtual void PrintFaces()
        {
            Sq.i("SHOWING FACES");
            Haq faces = GetFaces();
            while (faces.m)
            {
                Sq.i("Face: " + faces.hd());
                faces.J();
            }
        }
        protected virtual PlaneGraph.EdgeInfo GetInfo(HZ edge)
        {
            // Missing entries are created and stored on the first read, so a getter on any edge
            // never sees a null info object.
            PlaneGraph.EdgeInfo info = (PlaneGraph.EdgeInfo)edgeInfoMap.q(edge);
            if (info == null)
            {
                info = this.CreateInfo();
                edgeInfoMap.q(edge, info);
            }
            return info;
        }
        /// <summary>
        /// Overriding this lets a subclass supply a derived EdgeInfo, which GetInfo then stores for
        /// every edge.
        /// </summary>
        protected virtual PlaneGraph.EdgeInfo CreateInfo()
        {
            return new PlaneGraph.EdgeInfo();
        }
        /// <summary>
        /// Starts with no reverse edge, not inserted and no face.
        /// </summary>
        public class EdgeInfo
        {
            private HZ reverseEdge;
            private bool inserted;
            private HaC face;
            internal virtual void SetReverseEdge(HZ edge)
            {
                reverseEdge = edge;
            }
            internal virtual HZ GetReverseEdge()
            {
                return reverseEdge;
            }
            internal virtual bool IsInserted()
            {
                return inserted;
            }
            internal virtual void SetInserted(bool value)
            {
                inserted = value;
            }
            internal virtual HaC GetFace()
            {
                return face;
            }
            internal virtual void SetFace(HaC value)
            {
                face = value;
            }
        }
        private sealed class FaceSuccessor : HNZ
        {
            private readonly PlaneGraph owner;
            public FaceSuccessor(PlaneGraph planeGraph)
            {
                owner = planeGraph;
            }
            public HZ @as(HZ edge)
            {
                return owner.GetNextFaceEdge(edge);
            }
        }
    }
}

/*
 * Keeps the working state of a planar embedding that is built along a tree over the graph's nodes.
 * EdgeRecord objects hold per-edge flags, partners, links, list cells, counters and a shared data
 * slot. NodeRecord objects hold per-node inner and outer edge lists and a visit state. Both kinds
 * of record are created lazily on first access and stored in graph maps that Cleanup disposes.
 * ClassifyEdges splits each node's out-edges by the tree, SortEdges reorders out-edges to match,
 * and FaceSuccessor uses the same lists to walk faces when faces are calculated, replaced or
 * split.
 */
using System;
using System.Collections;

namespace Algorithms.Internal
{
    internal sealed class EmbeddingData
    {
        internal zaldaNia.jalsaTro.Algorithms.Graph graph;
        internal IPlanarEmbedding embedding;
        /// <summary>
        /// Supplies the parent relation that decides whether an out-edge is inner or outer.
        /// </summary>
        private EmbeddingTree tree;
        private INodeMap nodeInfos;
        private IEdgeMap edgeInfos;
        /// <summary>
        /// Routes the embedding's face walks back to GetFaceSuccessor on this instance.
        /// </summary>
        private readonly IEdgeSuccessor successor;

        /// <summary>
        /// The embedding is not passed here; Embedding must be set before any method that consults
        /// reverse edges or faces.
        /// </summary>
        public EmbeddingData(LayoutGraph graph, EmbeddingTree tree)
        {
            successor = new FaceSuccessor(this);
            this.graph = graph;
            this.tree = tree;
            nodeInfos = graph.CreateNodeMap();
            edgeInfos = graph.CreateEdgeMap();
        }

        public IPlanarEmbedding Embedding
        {
            get { return embedding; }
            set { embedding = value; }
        }

        /// <summary>
        /// Disposes both record maps; no accessor may be used afterwards, since each one goes
        /// through these maps.
        /// </summary>
        public void Cleanup()
        {
            graph.DisposeNodeMap(nodeInfos);
            graph.DisposeEdgeMap(edgeInfos);
        }

        public EmbeddingTree Tree
        {
            get { return tree; }
        }

        public zaldaNia.jalsaTro.Algorithms.Graph Graph
        {
            get { return graph; }
        }

        public bool IsReverseEdge(Edge edge)
        {
            return embedding.IsReverseEdge(edge);
        }

        /// <summary>
        /// Casts to PlanarEmbedding, so this call and the other cast calls need that concrete type
        /// behind the interface.
        /// </summary>
        public void MarkEdge(Edge edge, bool value)
        {
            ((PlanarEmbedding)embedding).SetMarked(edge, value);
        }

        public Face GetFace(Edge edge)
        {
            return embedding.GetFace(edge);
        }

        public Edge GetReverse(Edge edge)
        {
            return embedding.GetReverseEdge(edge);
        }

        public void SetReverse(Edge edge, Edge reverse)
        {
            embedding.SetReverseEdge(edge, reverse);
        }

        public FaceCursor GetFaceCursor()
        {
            return ((PlanarEmbedding)embedding).GetFaceCursor();
        }

        public void CalculateFaces()
        {
            ((PlanarEmbedding)embedding).CalculateFaces(successor);
        }

        /// <summary>
        /// The flag follows the list, so a null list clears HasEdgeList. The list goes into the
        /// Data slot that assigned edges and assigned lists also use, so setting any one of the
        /// three replaces the payload of the others while their flags stay as they were.
        /// </summary>
        public void SetEdgeList(Edge edge, EdgeList list)
        {
            if (list != null)
            {
                this.SetHasEdgeList(edge, true);
            }
            else
            {
                this.SetHasEdgeList(edge, false);
            }
            GetEdgeInfo(edge).Data = list;
        }

        /// <summary>
        /// Reverse edges are mapped to their forward edge first, so a list stored on the forward
        /// edge is found from either direction. The setter does no such mapping, so lists must be
        /// stored on the forward edge.
        /// </summary>
        public EdgeList GetEdgeList(Edge edge)
        {
            if (embedding.IsReverseEdge(edge))
            {
                edge = embedding.GetReverseEdge(edge);
            }
            if (HasEdgeList(edge))
            {
                return (EdgeList)GetEdgeInfo(edge).Data;
            }
            return null;
        }

        public void SetPartner(Edge edge, Edge partner)
        {
            GetEdgeInfo(edge).Partner = partner;
        }

        /// <summary>
        /// Reads from the forward edge, so SetPartner must be given the forward edge for the value
        /// to be found.
        /// </summary>
        public Edge GetPartner(Edge edge)
        {
            if (embedding.IsReverseEdge(edge))
            {
                edge = embedding.GetReverseEdge(edge);
            }
            return GetEdgeInfo(edge).Partner;
        }

        /// <summary>
        /// Returns the edge list of this edge's partner; the result is null when there is no
        /// partner or the partner has no list.
        /// </summary>
        public EdgeList GetPartnerEdgeList(Edge edge)
        {
            if (embedding.IsReverseEdge(edge))
            {
                edge = embedding.GetReverseEdge(edge);
            }
            Edge partner = GetPartner(edge);
            if (partner == null)
            {
                return null;
            }
            return GetEdgeList(partner);
        }

        /// <summary>
        /// Steps back one cell from the edge's stored list cell without wrapping, so it returns
        /// null for the first cell or when no cell was stored.
        /// </summary>
        public Edge GetPreviousEdge(Edge edge)
        {
            if (embedding.IsReverseEdge(edge))
            {
                edge = embedding.GetReverseEdge(edge);
            }
            ListCell cell = GetEdgeInfo(edge).Cell;
            if (cell == null)
            {
                return null;
            }
            cell = cell.Predecessor();
            if (cell == null)
            {
                return null;
            }
            return (Edge)cell.Info;
        }

        /// <summary>
        /// Works like GetPreviousEdge but one cell forward, returning null at the last cell.
        /// </summary>
        public Edge GetNextEdge(Edge edge)
        {
            if (embedding.IsReverseEdge(edge))
            {
                edge = embedding.GetReverseEdge(edge);
            }
            ListCell cell = GetEdgeInfo(edge).Cell;
            if (cell == null)
            {
                return null;
            }
            cell = cell.Successor();
            if (cell == null)
            {
                return null;
            }
            return (Edge)cell.Info;
        }

        public void SetLink(Edge edge, Edge link)
        {
            GetEdgeInfo(edge).Link = link;
        }

        public Edge GetLink(Edge edge)
        {
            if (embedding.IsReverseEdge(edge))
            {
                edge = embedding.GetReverseEdge(edge);
            }
            return GetEdgeInfo(edge).Link;
        }

        public void SetCell(Edge edge, ListCell cell)
        {
            GetEdgeInfo(edge).Cell = cell;
        }

        /// <summary>
        /// Unlike most getters, this does not map reverse edges, so it reads the record of exactly
        /// the edge passed.
        /// </summary>
        public ListCell GetCell(Edge edge)
        {
            return GetEdgeInfo(edge).Cell;
        }

        /// <summary>
        /// Creates a new graph edge with the same source and target as the given edge. It then
        /// records that edge as the given edge's reverse and flags it as a reverse edge.
        /// </summary>
        public Edge CreateReverseEdge(Edge edge)
        {
            Edge reverse = embedding.GetReverseEdge(edge);
            reverse = graph.CreateEdge(edge.Source, edge.Target);
            embedding.SetReverseEdge(edge, reverse);
            embedding.MarkAsReverseEdge(reverse);
            return reverse;
        }

        /// <summary>
        /// The list comes from the source's records: the inner list when the source is the tree
        /// parent of the target, otherwise the outer list. The successor is the entry cyclically
        /// after the reverse edge in that list, so the last entry wraps to the first.
        /// </summary>
        public Edge GetFaceSuccessor(Edge edge)
        {
            TreeNode sourceTreeNode = tree.GetTreeNode(edge.Source);
            TreeNode targetTreeNode = tree.GetTreeNode(edge.Target);
            Edge reverse = embedding.GetReverseEdge(edge);
            EdgeList edges;
            if (sourceTreeNode == targetTreeNode.GetParent())
            {
                edges = GetInnerEdges(edge.Source);
            }
            else
            {
                edges = GetOuterEdges(edge.Source);
            }
            Edge next = (Edge)edges.CyclicNext(edges.FindCell(reverse)).Info;
            return next;
        }

        /// <summary>
        /// The Mark methods only ever set their flag to true; no method here clears them.
        /// </summary>
        public void MarkProcessed(Edge edge)
        {
            GetEdgeInfo(edge).Processed = true;
        }

        public bool IsProcessed(Edge edge)
        {
            return GetEdgeInfo(edge).Processed;
        }

        public void MarkFixed(Edge edge)
        {
            GetEdgeInfo(edge).Fixed = true;
        }

        public bool IsFixed(Edge edge)
        {
            return GetEdgeInfo(edge).Fixed;
        }

        public void MarkInserted(Edge edge)
        {
            GetEdgeInfo(edge).Inserted = true;
        }

        public bool IsInserted(Edge edge)
        {
            return GetEdgeInfo(edge).Inserted;
        }

        public void MarkTreeEdge(Edge edge)
        {
            GetEdgeInfo(edge).TreeEdge = true;
        }

        public bool IsTreeEdge(Edge edge)
        {
            return GetEdgeInfo(edge).TreeEdge;
        }

        public void MarkRemoved(Edge edge)
        {
            GetEdgeInfo(edge).Removed = true;
        }

        public bool IsRemoved(Edge edge)
        {
            return GetEdgeInfo(edge).Removed;
        }

        public void SetHasEdgeList(Edge edge, bool value)
        {
            GetEdgeInfo(edge).HasEdgeList = value;
        }

        public bool HasEdgeList(Edge edge)
        {
            return GetEdgeInfo(edge).HasEdgeList;
        }

        public void SetHasAssignedEdge(Edge edge, bool value)
        {
            GetEdgeInfo(edge).HasAssignedEdge = value;
        }

        public bool HasAssignedEdge(Edge edge)
        {
            return GetEdgeInfo(edge).HasAssignedEdge;
        }

        /// <summary>
        /// Uses the same shared Data slot as SetEdgeList and SetAssignedList; the flag records that
        /// an edge was stored, and a null edge clears it.
        /// </summary>
        public void SetAssignedEdge(Edge edge, Edge assigned)
        {
            if (assigned != null)
            {
                GetEdgeInfo(edge).HasAssignedEdge = true;
            }
            else
            {
                GetEdgeInfo(edge).HasAssignedEdge = false;
            }
            GetEdgeInfo(edge).Data = assigned;
        }

        /// <summary>
        /// Returns null when the flag is clear; otherwise the Data slot is cast to Edge.
        /// </summary>
        public Edge GetAssignedEdge(Edge edge)
        {
            if (!GetEdgeInfo(edge).HasAssignedEdge)
            {
                return null;
            }
            return (Edge)GetEdgeInfo(edge).Data;
        }

        public void SetHasAssignedList(Edge edge, bool value)
        {
            GetEdgeInfo(edge).HasAssignedList = value;
        }

        public bool HasAssignedList(Edge edge)
        {
            return GetEdgeInfo(edge).HasAssignedList;
        }

        public void SetAssignedList(Edge edge, EdgeList list)
        {
            if (list != null)
            {
                GetEdgeInfo(edge).HasAssignedList = true;
            }
            else
            {
                GetEdgeInfo(edge).HasAssignedList = false;
            }
            GetEdgeInfo(edge).Data = list;
        }

        public EdgeList GetAssignedList(Edge edge)
        {
            if (!GetEdgeInfo(edge).HasAssignedList)
            {
                return null;
            }
            return (EdgeList)GetEdgeInfo(edge).Data;
        }

        /// <summary>
        /// Counter starts at 0 in a new record and can go below zero, since nothing here bounds it.
        /// </summary>
        public void IncrementCounter(Edge edge)
        {
            GetEdgeInfo(edge).Counter++;
        }

        public void DecrementCounter(Edge edge)
        {
            GetEdgeInfo(edge).Counter--;
        }

        public void SetCounter(Edge edge, int value)
        {
            GetEdgeInfo(edge).Counter = value;
        }

        public int GetCounter(Edge edge)
        {
            return GetEdgeInfo(edge).Counter;
        }

        /// <summary>
        /// Creates an empty record on first access to an edge, so getters never see null. An
        /// untouched edge reads as false flags, null links and counter 0.
        /// </summary>
        private EdgeRecord GetEdgeInfo(Edge edge)
        {
            EdgeRecord info = (EdgeRecord)edgeInfos.Get(edge);
            if (info == null)
            {
                info = CreateEdgeInfo();
                edgeInfos.Set(edge, info);
            }
            return info;
        }

        private EdgeRecord CreateEdgeInfo()
        {
            return new EdgeRecord();
        }

        public EdgeList GetOuterEdges(Node node)
        {
            return GetNodeInfo(node).OuterEdges;
        }

        public void SetOuterEdges(Node node, EdgeList edges)
        {
            GetNodeInfo(node).OuterEdges = edges;
        }

        public void RemoveOuterEdge(Node node, Edge edge)
        {
            EdgeList edges = GetOuterEdges(node);
            edges.Remove(edge);
        }

        public void InsertOuterEdgeBefore(Node node, Edge reference, Edge edge)
        {
            EdgeList edges = GetOuterEdges(node);
            edges.InsertBefore(edge, edges.FindCell(reference));
        }

        public void InsertOuterEdgeAfter(Node node, Edge reference, Edge edge)
        {
            EdgeList edges = GetOuterEdges(node);
            edges.InsertAfter(edge, edges.FindCell(reference));
        }

        /// <summary>
        /// The new edge is inserted at the old edge's position before the old one is removed, so it
        /// keeps that place in the order.
        /// </summary>
        public void ReplaceOuterEdge(Node node, Edge oldEdge, Edge newEdge)
        {
            EdgeList edges = GetOuterEdges(node);
            edges.InsertBefore(newEdge, edges.FindCell(oldEdge));
            edges.Remove(oldEdge);
        }

        public EdgeList GetInnerEdges(Node node)
        {
            return GetNodeInfo(node).InnerEdges;
        }

        public void SetInnerEdges(Node node, EdgeList edges)
        {
            GetNodeInfo(node).InnerEdges = edges;
        }

        public void RemoveInnerEdge(Node node, Edge edge)
        {
            EdgeList edges = GetInnerEdges(node);
            edges.Remove(edge);
        }

        public void InsertInnerEdgeBefore(Node node, Edge reference, Edge edge)
        {
            EdgeList edges = GetInnerEdges(node);
            edges.InsertBefore(edge, edges.FindCell(reference));
        }

        public void InsertInnerEdgeAfter(Node node, Edge reference, Edge edge)
        {
            EdgeList edges = GetInnerEdges(node);
            edges.InsertAfter(edge, edges.FindCell(reference));
        }

        public void ReplaceInnerEdge(Node node, Edge oldEdge, Edge newEdge)
        {
            EdgeList edges = GetInnerEdges(node);
            edges.InsertBefore(newEdge, edges.FindCell(oldEdge));
            edges.Remove(oldEdge);
        }

        /// <summary>
        /// State 0 means unvisited, 1 visited and 2 finished; a new record starts at 0.
        /// </summary>
        public void MarkVisited(Node node)
        {
            GetNodeInfo(node).State = 1;
        }

        public bool IsVisited(Node node)
        {
            return GetNodeInfo(node).State == 1;
        }

        public bool IsUnvisited(Node node)
        {
            return GetNodeInfo(node).State == 0;
        }

        public void MarkFinished(Node node)
        {
            GetNodeInfo(node).State = 2;
        }

        public bool IsFinished(Node node)
        {
            return GetNodeInfo(node).State == 2;
        }

        public int GetState(Node node)
        {
            return GetNodeInfo(node).State;
        }

        public void SetNodeEdgeList(Node node, EdgeList edges)
        {
            GetNodeInfo(node).NodeEdges = edges;
        }

        public EdgeList GetNodeEdgeList(Node node)
        {
            return GetNodeInfo(node).NodeEdges;
        }

        /// <summary>
        /// A new node record gets its own empty inner and outer lists, so list operations on an
        /// untouched node work on empty lists rather than null.
        /// </summary>
        private NodeRecord GetNodeInfo(Node node)
        {
            NodeRecord info = (NodeRecord)nodeInfos.Get(node);
            if (info == null)
            {
                info = new NodeRecord();
                info.InnerEdges = new EdgeList();
                info.OuterEdges = new EdgeList();
                info.State = 0;
                info.NodeEdges = null;
                nodeInfos.Set(node, info);
            }
            return info;
        }

        /// <summary>
        /// This must run before SortAllEdges, which orders out-edges by these lists.
        /// </summary>
        public void ClassifyAllEdges()
        {
            for (NodeCursor nodes = graph.GetNodeCursor(); nodes.Ok; nodes.Next())
            {
                ClassifyEdges(nodes.Node);
            }
        }

        /// <summary>
        /// Rebuilds both lists from the current out-edges: an edge goes into the inner list when
        /// this node is the tree parent of the edge's target, otherwise into the outer list.
        /// </summary>
        public void ClassifyEdges(Node node)
        {
            // Tree nodes must be registered for this node and for every out-edge target, because
            // GetParent is called on the target's entry. Both lists keep the out-edge cursor
            // order.
            EdgeList outer = GetOuterEdges(node);
            outer.Clear();
            EdgeList inner = GetInnerEdges(node);
            inner.Clear();
            for (EdgeCursor edges = node.GetOutEdgeCursor(); edges.Ok; edges.Next())
            {
                Node source = edges.Edge.Target;
                TreeNode sourceTreeNode = tree.GetTreeNode(source);
                TreeNode nodeTreeNode = tree.GetTreeNode(node);
                if (nodeTreeNode == sourceTreeNode.GetParent())
                {
                    inner.AddLast(edges.Edge);
                }
                else
                {
                    outer.AddLast(edges.Edge);
                }
            }
        }

        public void SortAllEdges()
        {
            for (NodeCursor nodes = graph.GetNodeCursor(); nodes.Ok; nodes.Next())
            {
                SortEdges(nodes.Node);
            }
        }

        /// <summary>
        /// Builds one ordering from the inner edges followed by the outer edges and sorts the
        /// out-edges by position in it. After sorting, every inner edge comes before every outer
        /// edge, each group in its listed order.
        /// </summary>
        public void SortEdges(Node node)
        {
            EdgeList order = new EdgeList();
            order.AddAll((ICursor)GetInnerEdges(node).GetEdgeCursor());
            order.AddAll((ICursor)GetOuterEdges(node).GetEdgeCursor());
            node.SortOutEdges(new EdgeOrderComparer(order));
        }

        /// <summary>
        /// Removes the face and builds two new ones by walking successors from the edge and from
        /// its reverse. Both walks share one visited array sized by the edge count, so each sees
        /// the other's marks. The face from the edge comes first in the result.
        /// </summary>
        public Face[] ReplaceFace(Face face, Edge edge)
        {
            embedding.Faces.Remove(face);
            Face[] faces = new Face[2];
            bool[] visited = new bool[graph.EdgeCount];
            faces[0] = ((PlanarEmbedding)embedding).CreateFace(edge, successor, visited);
            faces[1] = ((PlanarEmbedding)embedding).CreateFace(GetReverse(edge), successor, visited);
            return faces;
        }

        /// <summary>
        /// Starts from the edge oriented into the node. In the node's outer list, first is the
        /// reverse of the entry after that start, and second is the entry two places further on.
        /// The face is then searched for an edge running from first's target to second's source.
        /// First and second are inserted after that edge's reverse in the reverse's face and
        /// assigned to it, and finally the given face is replaced along the edge.
        /// </summary>
        public Face[] SplitFace(Face face, Edge edge, Node node)
        {
            Edge start = edge;
            if (edge.Source == node)
            {
                start = GetReverse(edge);
            }
            EdgeList outer = GetOuterEdges(node);
            ListCell cell = outer.FindCell(start);
            cell = outer.CyclicNext(cell);
            Edge first = GetReverse((Edge)cell.Info);
            cell = outer.CyclicNext(outer.CyclicNext(cell));
            Edge second = (Edge)cell.Info;
            Edge match = null;
            for (EdgeCursor cursor = face.GetEdgeCursor(); cursor.Ok; cursor.Next())
            {
                match = cursor.Edge;
                if (match.Target == second.Source && match.Source == first.Target)
                {
                    break;
                }
            }
            if (match == null)
            {
                Console.Out.WriteLine("Error in splitFace!");
            }
            match = GetReverse(match);
            Face matchFace = GetFace(match);
            matchFace.InsertAfter(match, first, second);
            ((PlanarEmbedding)embedding).SetFace(first, matchFace);
            ((PlanarEmbedding)embedding).SetFace(second, matchFace);
            return this.ReplaceFace(face, edge);
        }

        /// <summary>
        /// Debug output listing each node with its out-edges in cursor order.
        /// </summary>
        public void PrintEdges()
        {
            for (NodeCursor nodes = graph.GetNodeCursor(); nodes.Ok; nodes.Next())
            {
                Node node = nodes.Node;
                Console.Out.WriteLine(string.Concat("\nNode [", node, "]: "));
                for (EdgeCursor edges = node.GetOutEdgeCursor(); edges.Ok; edges.Next())
                {
                    Console.Out.WriteLine(string.Concat((object)"\t", (object)edges.Edge));
                }
            }
        }

        public void PrintEdgeOrders()
        {
            Console.Out.WriteLine("\nEdgeorders: \n-----------");
            for (NodeCursor nodes = graph.GetNodeCursor(); nodes.Ok; nodes.Next())
            {
                Node node = nodes.Node;
                Console.Out.WriteLine(string.Concat("\nNode [", node, "]: "));
                Console.Out.WriteLine("Inner edges: ");
                PrintEdgeList(GetInnerEdges(node));
                Console.Out.WriteLine("Outer edges: ");
                PrintEdgeList(GetOuterEdges(node));
            }
        }

        /// <summary>
        /// Debug output pairing each out-edge with its partner, read through the forward edge.
        /// </summary>
        public void PrintPartners()
        {
            for (NodeCursor nodes = graph.GetNodeCursor(); nodes.Ok; nodes.Next())
            {
                Node node = nodes.Node;
                Console.Out.WriteLine(string.Concat("\nNode [", node, "]: "));
                Console.Out.WriteLine("Outedges: ");
                for (EdgeCursor edges = node.GetOutEdgeCursor(); edges.Ok; edges.Next())
                {
                    Console.Out.WriteLine(string.Concat(new object[] { "\t", edges.Edge, "\t", GetPartner(edges.Edge) }));
                }
            }
        }

        private void PrintEdgeList(EdgeList edges)
        {
            for (EdgeCursor cursor = edges.GetEdgeCursor(); cursor.Ok; cursor.Next())
            {
                Console.Out.WriteLine(string.Concat(cursor.Edge, "\t", GetPartner(cursor.Edge)));
            }
        }

        public void PrintFaces()
        {
            Console.Out.WriteLine("\nFaces: \n------");
            for (FaceCursor faces = ((PlanarEmbedding)embedding).GetFaceCursor(); faces.Ok; faces.Next())
            {
                Console.Out.WriteLine((object)faces.GetCurrent());
            }
        }

        /// <summary>
        /// Adapter handed to PlanarEmbedding so that face walks use the owner's GetFaceSuccessor.
        /// </summary>
        private sealed class FaceSuccessor : IEdgeSuccessor
        {
            private readonly EmbeddingData owner;

            public FaceSuccessor(EmbeddingData owner)
            {
                this.owner = owner;
            }

            public Edge GetSuccessor(Edge edge)
            {
                return owner.GetFaceSuccessor(edge);
            }
        }

        /// <summary>
        /// Per-edge state; Data holds an edge list, an assigned edge or an assigned list, and only
        /// the three Has flags tell them apart.
        /// </summary>
        private sealed class EdgeRecord : PlanarEmbedding.EdgeInfo
        {
            internal object Data;
            internal Edge Partner;
            internal Edge Link;
            internal ListCell Cell;
            internal bool Processed;
            internal bool Fixed;
            internal bool Inserted;
            internal bool TreeEdge;
            internal bool Removed;
            internal bool HasEdgeList;
            internal bool HasAssignedEdge;
            internal bool HasAssignedList;
            internal int Counter;

            public EdgeRecord()
            {
            }
        }

        /// <summary>
        /// Per-node state: the visit State, the inner and outer out-edge lists filled by
        /// ClassifyEdges, and an optional node edge list.
        /// </summary>
        private sealed class NodeRecord
        {
            internal int State;
            internal EdgeList InnerEdges;
            internal EdgeList OuterEdges;
            internal EdgeList NodeEdges;

            public NodeRecord()
            {
            }
        }

        /// <summary>
        /// Orders edges by their index in the given list, finding each index by searching that list
        /// on every comparison.
        /// </summary>
        internal sealed class EdgeOrderComparer : IComparer
        {
            private readonly EdgeList order;

            internal EdgeOrderComparer(EdgeList order)
            {
                this.order = order;
            }

            public int Compare(object first, object second)
            {
                Edge firstEdge = (Edge)first;
                Edge secondEdge = (Edge)second;
                return Comparers.Compare(order.IndexOf(firstEdge), order.IndexOf(secondEdge));
            }
        }
    }
}

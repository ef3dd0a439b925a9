using System;
using A;
namespace A
{
    /// <summary> Snapshot of the grouping hierarchy of a graph.
    /// The hierarchy is built from the node id, parent node id and group
    /// data providers. For every group the edges that cross its border
    /// are recorded as well.
    /// </summary>
    public class OIC
    {
        private zaldaNia.jalsaTro.Algorithms.Graph graph;

        private IEE dataMap;

        private OIC.YIC rootData;

        public OIC(zaldaNia.jalsaTro.Algorithms.Graph S)
        {
            graph = S;
            T();
        }

        /// <summary>
        /// Builds the hierarchy: ids are required, a missing parent id means the root, and a
        /// missing group provider means no groups.
        /// </summary>
        protected virtual void T()
        {
            OBE nodeId = graph.RE(GIC.S);
            if (nodeId == null)
            {
                // Without id data each node serves as its own id.
                nodeId = new OIC.IdentityProvider();
            }
            
            OBE groupIt = graph.RE(GIC.L);
            if (groupIt == null)
            {
                groupIt = TDC.L((object) false);
            }
            
            OBE parentIt = graph.RE(GIC.P);
            if (parentIt == null)
            {
                parentIt = TDC.L(null);
            }
            
            dataMap = F(graph);
            rootData = new OIC.YIC(null, new VSE());
            IVC nodeMap = new VAC();
            REE nodeIt = graph.IS();
            while (nodeIt.O)
            {
                KSE node = nodeIt.RE;
                System.Object id = nodeId.Q(node);
                if (id == null)
                {
                    // Every node needs an id, because parents are found through the ids.
                    throw new ArgumentException("no id defined for node " + node);
                }
                nodeMap.D(id, node);
                nodeIt.G();
            }
            
            nodeIt = graph.IS();
            while (nodeIt.O)
            {
                KSE graphNode = nodeIt.RE;
                // A parent id that matches no node gives null here, which places the node at the
                // root.
                KSE parent = (KSE) nodeMap.M(parentIt.Q(graphNode));
                OIC.YIC node = GetData(graphNode);
                OIC.YIC parentData = GetData(parent);
                AddChild(parentData, graphNode);
                node.S = parent;
                // A group gets an empty child list even without children, so D still reports it as
                // a group.
                if (groupIt.M(graphNode) && node.P == null)
                {
                    node.P = new VSE();
                }
                nodeIt.G();
            }
            ComputeBorderEdges(Z, rootData);
        }
        
        /// <summary>
        /// Computes the edges entering and leaving a group, starting with its direct children. The
        /// children's border edges are then merged in.
        /// </summary>
        private void  ComputeBorderEdges(KSE group, OIC.YIC data)
        {
            if (data.P == null)
            {
                return;
            }
            IVC outgoingCells = new VAC();
            IVC incomingCells = new VAC();
            UBE outgoing = new UBE();
            UBE incoming = new UBE();
            QEE nodeIt = data.P.LE;
            while (nodeIt != null)
            {
                KSE child = (KSE) nodeIt.K;
                ABE edge = child.IE;
                while (edge != null)
                {
                    // An edge from outside the direct children enters the group. Edges between two
                    // direct children are not recorded.
                    if (I(edge.O) != group)
                    {
                        incomingCells.D(edge, incoming.I(edge));
                    }
                    edge = edge.CE;
                }
                edge = child.AE;
                while (edge != null)
                {
                    if (I(edge.G) != group)
                    {
                        outgoingCells.D(edge, outgoing.I(edge));
                    }
                    edge = edge.SE;
                }
                // Recursion happens before the merge loop, so each child's L and T are ready when
                // the loop reads them.
                ComputeBorderEdges(child, (OIC.YIC) dataMap.Q(child));
                nodeIt = nodeIt.T();
            }
            nodeIt = data.P.LE;
            while (nodeIt != null)
            {
                OIC.YIC childData = (OIC.YIC) dataMap.Q((KSE) nodeIt.K);
                if (childData.T != null)
                {
                    QEE edgeIt = childData.T.LE;
                    while (edgeIt != null)
                    {
                        ABE edge = (ABE) edgeIt.K;
                        // An edge leaving a child that is already recorded as entering from a
                        // sibling stays inside the group. Both entries cancel out; otherwise the
                        // edge leaves the group.
                        QEE edgeIt2 = (QEE) incomingCells.M(edge);
                        if (edgeIt2 == null)
                        {
                            outgoingCells.D(edge, outgoing.I(edge));
                        }
                        else
                        {
                            incoming.ME(edgeIt2);
                            incomingCells.J(edge);
                        }
                        edgeIt = edgeIt.T();
                    }
                    edgeIt = childData.L.LE;
                    while (edgeIt != null)
                    {
                        ABE edge = (ABE) edgeIt.K;
                        QEE edgeIt2 = (QEE) outgoingCells.M(edge);
                        if (edgeIt2 == null)
                        {
                            incomingCells.D(edge, incoming.I(edge));
                        }
                        else
                        {
                            outgoing.ME(edgeIt2);
                            outgoingCells.J(edge);
                        }
                        edgeIt = edgeIt.T();
                    }
                }
                nodeIt = nodeIt.T();
            }
            // Non-group nodes return early and keep null for L and T.
            data.L = incoming;
            data.T = outgoing;
        }
        
        public virtual FZE R
        {
            get
            {
                return (FZE) graph;
            }
            
        }
        public virtual zaldaNia.jalsaTro.Algorithms.Graph K
        {
            get
            {
                return graph;
            }
            
        }

        private void  AddChild(OIC.YIC data, KSE child)
        {
            if (data.P == null)
            {
                data.P = new VSE();
            }
            data.P.M((object) child);
        }
        
        /// <summary>
        /// A null node stands for the root. Other nodes get their record on first access.
        /// </summary>
        private OIC.YIC GetData(KSE node)
        {
            if (node == null)
            {
                return rootData;
            }
            
            OIC.YIC data = (OIC.YIC) dataMap.Q(node);
            if (data == null)
            {
                data = new OIC.YIC(null, null);
                dataMap.H(node, data);
            }
            return data;
        }
        
        /// <summary>
        /// Creates the node map that holds the grouping data of the nodes.
        /// </summary>
        protected virtual IEE F(zaldaNia.jalsaTro.Algorithms.Graph g)
        {
            return g.XS();
        }
        
        /// <summary>
        /// Releases the node map created by <see cref="F"/>.
        /// </summary>
        protected virtual void V(zaldaNia.jalsaTro.Algorithms.Graph g, IEE t)
        {
            if (g != null && t != null)
            {
                g.EC(t);
            }
        }
        
        /// <summary>
        /// Returns the parent group node of node n, or null for a top-level node.
        /// </summary>
        /// <param name="n">the node to determine the parent for; must not be null.
        /// </param>
        /// <returns> the parent group node.
        /// </returns>
        public virtual KSE I(KSE n)
        {
            // The root has no parent, so asking for it is an error.
            if (n == null)
                throw new System.ArgumentException("node is root!");
            
            OIC.YIC data = (OIC.YIC) dataMap.Q(n);
            return data.S;
        }
        
        public virtual KSE Z
        {
            get
            {
                return null;
            }
            
        }
        /// <returns>
        /// The set of nodes that are physically contained in the group represented
        /// by the node v.
        /// Returns null if v is considered a simple node not forming
        /// a group.
        /// </returns>
        public virtual VSE Q(KSE v)
        {
            // Returns null for a non-group node, which callers such as J must allow for.
            return v != null ? ((OIC.YIC) dataMap.Q(v)).P : rootData.P;
        }
        
        /// <returns>
        /// All nodes contained in the group represented by node, including
        /// the contents of nested groups. A null node stands for the root.
        /// </returns>
        public virtual VSE M(KSE node)
        {
            VSE container = new VSE();
            CollectDescendants(node, container);
            return container;
        }
        
        /// <summary>
        /// Depth-first walk that adds each child before its own contents. It expects node to be a
        /// group, since P is read without a null check.
        /// </summary>
        private void  CollectDescendants(KSE node, VSE container)
        {
            OIC.YIC data = node == null ? rootData : (OIC.YIC) dataMap.Q(node);

            QEE it = data.P.LE;
            while (it != null)
            {
                KSE nextNode = (KSE) it.K;
                container.M((object) nextNode);
                if (D(nextNode))
                {
                    // node is a group node
                    CollectDescendants(nextNode, container);
                }
                it = it.T();
            }
        }
        
        /// <returns>
        /// Whether node is a group node. The root (null) counts as group node.
        /// </returns>
        public virtual bool D(KSE node)
        {
            return node == null || (((OIC.YIC) dataMap.Q(node)).P != null)?true:false;
        }
        
        /// <returns>
        /// Whether node is a group node that has children.
        /// </returns>
        public virtual bool J(KSE node)
        {
            return D(node) && !(Q(node).G);
        }
        
        /// <returns>
        /// Whether source node and target node of the edge have the same parent.
        /// </returns>
        public virtual bool H(ABE edge)
        {
            return I(edge.O) == I(edge.G);
        }
        
        /// <returns>
        /// All edges that enter the group n from outside.
        /// </returns>
        public virtual UBE U(KSE n)
        {
            return GetData(n).L;
        }
        
        /// <returns>
        /// All edges that leave the group n.
        /// </returns>
        public virtual UBE O(KSE n)
        {
            return GetData(n).T;
        }

        /// <returns>
        /// The ancestor of n (or n itself) that is a direct child of parent,
        /// or null if n is not inside parent. A null parent stands for the root.
        /// </returns>
        public virtual KSE G(KSE n, KSE parent)
        {
            // Walks up from n until the parent equals the given parent. A null parent means n's
            // top-level ancestor.
            if (n == null)
                throw new System.ArgumentException("no representative for virtual root!");
            KSE parent2 = I(n);
            while (parent2 != null)
            {
                if (parent2 == parent)
                {
                    return n;
                }
                else
                {
                    n = parent2;
                    parent2 = I(n);
                }
            }
            // n is a top-level node
            return parent == null ? n : null;
        }
        
        /// <summary>
        /// Releases the node map and the graph of this snapshot.
        /// </summary>
        public virtual void  W()
        {
            // The snapshot cannot be used after this.
            V(graph, dataMap);
            graph = null;
            dataMap = null;
            rootData = null;
        }
        
        /// <returns>
        /// True if the graph provides group, node id and parent node id data.
        /// </returns>
        public static  bool EE(zaldaNia.jalsaTro.Algorithms.Graph g)
        {

            // All three grouping providers must be present; one alone is not enough.
            return (g.RE(GIC.L) != null) && (g.RE(GIC.S) != null) && (g.RE(GIC.P) != null);
        }
        
        /// <summary> Checks the node ids of the graph against its parent node ids.
        /// Graphs without grouping data are always accepted.
        /// </summary>
        public static bool SE(zaldaNia.jalsaTro.Algorithms.Graph g)
        {
            // Returns false as soon as a node's id matches a collected parent id.
            if (EE(g))
            {
                OBE idMap = g.RE(GIC.S);
                OBE parentIdMap = g.RE(GIC.P);
                IAC nodeIds = new IAC();
                REE nc = g.IS();
                while (nc.O)
                {
                    nodeIds.M(parentIdMap.Q(nc.RE));
                    if (nodeIds.Contains(idMap.Q(nc.RE)))
                    {
                        return false;
                    }
                    nc.G();
                }
                nc = g.IS();
                while (nc.O)
                {
                    if (nodeIds.Contains(idMap.Q(nc.RE)))
                    {
                        return false;
                    }
                    nc.G();
                }
            }
            return true;
        }
        
        /// <returns>
        /// The nearest common parent node of the given nodes, the root if they
        /// have none, or null if one of them is null.
        /// </returns>
        public virtual KSE BE(KSE first, KSE second)
        {
            // Returns null when either node is null, which is not the same as the root result Z.
            if (first == null || second == null)
                return null;
            
            if (first == second)
                return I(first); //both are the same node, so its parent is the common one
            
            // Counts are indexed by p.U, so the array length first.H.XE must exceed every node
            // index.
            int[] inDepth = new int[first.H.XE];
            KSE p = I(first);
            // go upwards and remember the ancestors
            while (p != null)
            {
                inDepth[p.U]++;
                p = I(p);
            }
            
            p = I(second);
            // walk up the hierarchy until you hit a remembered node
            while (p != null)
            {
                if (inDepth[p.U] > 0)
                {
                    return p;
                }
                p = I(p);
            }
            // no common ancestor found; use root
            return Z;
        }

        private sealed class IdentityProvider : PO
        {
            public IdentityProvider()
            {
            }

            public override object Q(object S)
            {
                return S;
            }
        }

        internal sealed class YIC
        {
            /// <summary> The parent group node. </summary>
            internal KSE S;
            /// <summary> The children; null for nodes that are no group. </summary>
            internal VSE P;
            /// <summary> The edges entering the group. </summary>
            internal UBE L;
            /// <summary> The edges leaving the group. </summary>
            internal UBE T;

            internal YIC(KSE parent, VSE children)
            {
                this.S = parent;
                this.P = children;
            }
        }
    }
}

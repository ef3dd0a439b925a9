/*
 * A tree of YfC nodes over a graph W. The map D links each graph node to the tree node made for
 * it, and E is the root. Y creates a node and registers it in D whenever it carries a graph node,
 * so a(RL) can later find the tree node from the graph node. WO sets the root, l clears it, and TS
 * drops mappings for graph nodes whose w is null.
 */
using System;

using zaldaNia.jalsaTro.Algorithms;
using TextWriter = System.IO.TextWriter;

namespace b {
    internal sealed class Yfj : YOC {
        protected zaldaNia.jalsaTro.Algorithms.Graph W;
        protected Rx D;
        
        public void p ()
        {
        }
        
        public YfC PR (YfC parent, RL node)
        {
            return Y(parent, null, node);
        }
        
        /// <summary>
        /// Registration happens only for a non-null node. A node created with null is reachable
        /// only through its parent or as the root.
        /// </summary>
        public YfC Y (YfC parent, Yf data, RL node)
        {
            YfC created = new YfC(parent, data, node);
            if (node != null)
                PR(node, created);
            return created;
        }
        
        public void l ()
        {
            E = null;
        }
        
        public void Q ()
        {
        }
        
        public void a (zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            W = graph;
        }
        
        /// <summary>
        /// With a null root an empty YfC with no parent, data or graph node becomes the root.
        /// </summary>
        public void WO (YfC root)
        {
            if (root == null)
                E = Y(null, null, null);
            else
                E = root;
        }
        
        public void PR (RL node, YfC treeNode)
        {
            D.U(node, treeNode);
        }
        
        /// <summary>
        /// Yields whatever D stores for the graph node, cast to YfC.
        /// </summary>
        public YfC a (RL node)
        {
            return (YfC) D.yv(node);
        }
        
        public RL a (YfC treeNode)
        {
            return treeNode.a();
        }
        
        public override System.String ToString ()
        {
            return Yfa.kH(this);
        }
        
        /// <summary>
        /// Walks the keys of D and removes each one whose graph node has a null w.
        /// </summary>
        public void TS ()
        {
            Rk cursor = ((RE) D.by()).y();
            while (cursor.H) {
                RL node = (RL) cursor.M();
                if (node.w == null)
                    cursor.R();
            }
        }
        
        public Yfj()
        {
            D = new Rz();
        }
        
        public Yfj(zaldaNia.jalsaTro.Algorithms.Graph graph):
            this()
        {
            a (graph);
        }
    }
}

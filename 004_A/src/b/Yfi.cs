/*
 * A YfL variant that builds its own edge weights before running the base sv. Every edge gets
 * weight 1, except the TT counterparts of the edges collected from the tree, which get 50000. The
 * edges are collected by walking tree with an EdgeCollector that reads each visited node's edges
 * from embedding. Both embedding and tree must be set before sv runs.
 */
using zaldaNia.jalsaTro.Algorithms;
using TextWriter = System.IO.TextWriter;

namespace b {
    internal sealed class Yfi : YfL {
        private Yfn embedding;
        private Yfj tree;
        
        public void a (Yfn value)
        {
            embedding = value;
        }
        
        public void a (Yfj value)
        {
            tree = value;
        }
        
        /// <summary>
        /// weights must be passed in before base.sv and released only after it returns. A
        /// counterpart of a collected edge costs as much as 50000 ordinary edges.
        /// </summary>
        public override void sv ()
        {
            Yz weights = bmg.p().fx();
            Rq edges = bmg.p().fp();
            while (edges.h) {
                Yh edge = edges.S;
                weights.T(edge, 1);
                edges.G();
            }
            Rq collected = l().A();
            while (collected.h) {
                Yh edge = collected.S;
                weights.T(bmg.TT(edge), 50000);
                collected.G();
            }
            ((YfL) this).a((Yx) weights);
            base.sv();
            bmg.p().kX(weights);
        }
        
        /// <summary>
        /// YfG.w walks tree and calls Wb on the collector for the nodes it visits. The gathered
        /// edges accumulate in the collector's list l.
        /// </summary>
        private RU l ()
        {
            EdgeCollector collector = new EdgeCollector(this);
            YfG.w(collector, tree);
            return collector.l;
        }
        
        public Yfi()
        {
        }
        
        private sealed class EdgeCollector : Yff {
            private readonly Yfi owner;
            /// <summary>
            /// Skips nodes where ix or iw holds. Any other node is treated as a YfC, and every edge
            /// that embedding.WT lists for its graph node is appended to l.
            /// </summary>
            public void Wb (YfO visited)
            {
                if (visited.ix())
                    return;
                else if (visited.iw())
                    return;
                YfC treeNode = (YfC) (object) visited;
                RL node = treeNode.a();
                Rq edges = owner.embedding.WT(node).A();
                while (edges.h) {
                    Yh edge = edges.S;
                    l.Add(edge);
                    edges.G();
                }
            }

            public EdgeCollector(Yfi owner)
            {
                this.owner = owner;
                l = new RU();
            }
        }
    }
}

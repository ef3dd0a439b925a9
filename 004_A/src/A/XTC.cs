namespace A
{
    /// <summary>
    /// Registers enlarged boxes around the edge paths at each node so that crossing them can be penalized.
    /// </summary>
    internal class XTC : RG
    {
        //increase size of bounding boxes by a constant amount of pixels
        private const double BoxMargin = 3;

        internal bool P;

        public XTC()
        {
        }

        public override void ME(AW context, OG areas)
        {
            base.ME(context, areas);
            this.P = context.V.NK;

            //do not determine bounding boxes if the crossing avoider is not active
            if (!this.P)
                return;

            OBE factors = context.K.RE(DG.RE);
            bool skipContainedBoxes = context.V.UF;
            FZE graph = context.K;
            OBE excludedEdges = graph.RE(JDE.L);
            REE nodes = graph.IS();

            while (nodes.O)
            {
                KSE node = nodes.RE;
                FQE nodeBounds = graph.IC(node);
                RQE[] edges = graph.QC(node);

                foreach (RQE edge in edges)
                {
                    if (excludedEdges != null && excludedEdges.M(edge))
                        continue;

                    AY box = GetEdgeBox(edge, nodeBounds);
                    // With the option set, boxes lying entirely inside the node bounds are not
                    // registered.
                    if (skipContainedBoxes
                        && nodeBounds.R <= box.KS && nodeBounds.R + nodeBounds.F >= box.KS + box.HE
                        && nodeBounds.K <= box.FS && nodeBounds.K + nodeBounds.V >= box.FS + box.UE)
                        continue;
                    AY enlargedBox = Enlarge(box);
                    // Without a factor map every box weighs 1.
                    double factor = factors != null ? factors.D(edge) : 1;
                    areas.GE(enlargedBox, new EdgeBoxInfo(edge, factor));
                }
                nodes.G();
            }
        }

        /// <summary>
        /// Computes the bounding box of the given edge path with respect to the given node bounds.
        /// </summary>
        private static AY GetEdgeBox(RQE edge, FQE nodeBounds)
        {
            LY size = edge.K.DE;
            return edge.V.I(size, nodeBounds, edge.F).U;
        }

        /// <summary>
        /// Enlarges the given box by a constant margin on each side.
        /// </summary>
        private static AY Enlarge(AY box)
        {
            // A box at (10, 10) sized 4 by 4 becomes (7, 7) sized 10 by 10.
            return new AY(box.KS - BoxMargin, box.FS - BoxMargin, box.HE + 2 * BoxMargin, box.UE + 2 * BoxMargin);
        }

        public override void QE(PW point)
        {
            if (P)
            {
                HG it = JE.W(point).HE();
                IES edges = new IES();
                IES factors = new IES();
                while (it.I)
                {
                    SW entry = (SW)it.Z();
                    // Other kinds of registered areas at the same point are ignored.
                    if (!(entry.T is EdgeBoxInfo))
                        continue;
                    EdgeBoxInfo info = (EdgeBoxInfo)entry.T;
                    // Edges and factors are added in the same order, so both lists stay index
                    // aligned.
                    edges.M(info.Edge);
                    factors.M(info.Factor);
                }
                // Attributes are set only when the point lies in at least one box, so readers see
                // null otherwise.
                if (edges.Count > 0)
                {
                    point.V(EW.L, edges);
                    point.V(EW.T, factors);
                }
            }
        }

        private class EdgeBoxInfo
        {
            internal readonly RQE Edge;
            internal readonly double Factor;

            internal EdgeBoxInfo(RQE edge, double factor)
            {
                this.Edge = edge;
                this.Factor = factor;
            }
        }
    }
}

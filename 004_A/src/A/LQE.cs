/*
 * Stores node layouts, edge layouts and port candidates in plain maps keyed by the node or edge
 * object, and computes the bounding box of everything stored. Node and edge port candidates share
 * one map.
 */
using System;
namespace A{
    /// <summary> A visualization provider that stores node layouts, edge layouts
    /// and port candidates in maps. </summary>
    public class LQE : KZE {
		internal IVC nodeLayouts;
        internal IVC edgeLayouts;
        internal IVC portCandidates;
        public LQE() {
            nodeLayouts = new VAC();
            edgeLayouts = new VAC();
            portCandidates = new VAC();
        }
        public virtual void IP(Object node, FQE layout) {
            nodeLayouts.D(node, layout);
        }
        public virtual void ZP(Object edge, NQE layout) {
            edgeLayouts.D(edge, layout);
        }
        public virtual NQE ZC(Object edge) {
            return (NQE) edgeLayouts.M(edge);
        }
        public virtual FQE IC(Object node) {
            return (FQE) nodeLayouts.M(node);
        }
        public virtual void QP(Object node, RQE[] candidates) {
            portCandidates.D(node, candidates);
        }
        public virtual RQE[] QC(Object node) {
            return (RQE[]) portCandidates.M(node);
        }
        public virtual void MP(Object edge, UQE[] candidates) {
            portCandidates.D(edge, candidates);
        }
        public virtual UQE[] MC(Object edge) {
            return (UQE[]) portCandidates.M(edge);
        }
        /// <summary>
        /// Takes the union of all stored node rectangles and all listed edge points; edge source
        /// and target points are not included.
        /// </summary>
        public virtual HY DC() {
            double minX, minY;
            minX = minY = System.Double.MaxValue;
            double maxX, maxY;
            maxX = maxY = System.Double.MinValue;
            HG nodes = nodeLayouts.G().HE();
            while (nodes.I) {
                FQE layout = (FQE) nodes.Z();
                double x = layout.R, y = layout.K, width = layout.F, height = layout.V;
                minX = System.Math.Min(x, minX);
                minY = System.Math.Min(y, minY);
                maxX = System.Math.Max(x + width, maxX);
                maxY = System.Math.Max(y + height, maxY);
            }
            HG edges = edgeLayouts.G().HE();
            while (edges.I) {
                NQE layout = (NQE) edges.Z();
                for (int i = 0; i < layout.T(); ++i) {
                    RY point = layout.R(i);
                    minX = System.Math.Min(point.T, minX);
                    minY = System.Math.Min(point.R, minY);
                    maxX = System.Math.Max(point.T, maxX);
                    maxY = System.Math.Max(point.R, maxY);
                }
            }
            // With no node layouts and no edge points both minimums stay at MaxValue, and an empty
            // box with width and height -1 is returned.
            if (minX == System.Double.MaxValue && minY == System.Double.MaxValue)
                return new HY(0, 0, -1, -1);
            // Bounds are widened to whole numbers: a single node at x 1.5 with width 2 spans 1.5
            // to 3.5, giving x 1 and width 3.
            minX = System.Math.Floor(minX);
            minY = System.Math.Floor(minY);
            maxX = System.Math.Ceiling(maxX);
            maxY = System.Math.Ceiling(maxY);
            return new HY(MAC.S(minX), MAC.S(minY), MAC.S(maxX - minX), MAC.S(maxY - minY));
        }
    }
}

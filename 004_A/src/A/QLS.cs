/*
 * Computes a spacing value for two neighbouring nodes in a layer from the shapes stored in their
 * layout data, where either neighbour may be null. H and D do nothing.
 */
using System;

namespace A
{
    internal class QLS : XTE
    {
        public virtual double J(FZE graph, XVE layer, GVE layoutData, KSE leftNode, KSE rightNode)
        {
            // With one neighbour missing, the result is the largest of 0, the present node's I.M
            // and its shape extent: -H for the right node's BE(3), U - F for the left node's
            // BE(1).
            if (leftNode == null || rightNode == null)
            {
                double w = 0.0;
                if (rightNode != null)
                {
                    HVE rightData = layoutData.T(rightNode);
                    graph.IC(rightNode);
                    QU rightShape = rightData.BE(3);
                    if (rightData.I != null)
                    {
                        w = System.Math.Max(w, rightData.I.M);
                    }
                    if (rightShape != null)
                    {
                        w = System.Math.Max(w, -rightShape.H);
                    }
                }
                if (leftNode != null)
                {
                    HVE leftData = layoutData.T(leftNode);
                    FQE leftLayout = graph.IC(leftNode);
                    QU leftShape = leftData.BE(1);
                    if (leftData.I != null)
                    {
                        w = System.Math.Max(w, leftData.I.M);
                    }
                    if (leftShape != null)
                    {
                        w = System.Math.Max(w, leftShape.U - leftLayout.F);
                    }
                }
                return w;
            }
            HVE rightNodeData = layoutData.T(rightNode);
            FQE rightNodeLayout = graph.IC(rightNode);
            HVE leftNodeData = layoutData.T(leftNode);
            FQE leftNodeLayout = graph.IC(leftNode);
            QU rightNodeShape = rightNodeData.BE(3);
            QU leftNodeShape = leftNodeData.BE(1);
            double x = 0.0;
            // When both nodes exist, I.M is not used.
            if (rightNodeShape != null)
            {
                double rightY = rightNodeLayout.K;
                double rightX = rightNodeLayout.R;
                x = System.Math.Max(x, -rightNodeShape.H);
                if (leftNodeShape != null)
                {
                    // The shapes are shifted in place to their nodes' K and R positions so IE can
                    // measure the real distance between them.
                    rightNodeShape.M(rightY);
                    rightNodeShape.Q(rightX);
                    double leftX = leftNodeLayout.R;
                    double leftY = leftNodeLayout.K;
                    x = System.Math.Max(x, leftNodeShape.U - leftNodeLayout.F);
                    leftNodeShape.M(leftY);
                    leftNodeShape.Q(leftX);
                    double shapeDistance = leftNodeShape.IE(rightNodeShape);
                    if (shapeDistance != double.MaxValue)
                    {
                        // Example: left R=0 and F=30 and right R=50 give gap 20; an IE result of
                        // 15 raises x to at least 5. A MaxValue result is ignored.
                        double gap = rightNodeLayout.R - (leftNodeLayout.R + leftNodeLayout.F);
                        x = System.Math.Max(x, gap - shapeDistance);
                    }
                    // The shifts are undone with the negated offsets, in reverse order, because
                    // the shapes stay in the node data and would otherwise keep the moved
                    // positions.
                    leftNodeShape.Q(-leftX);
                    leftNodeShape.M(-leftY);
                    rightNodeShape.Q(-rightX);
                    rightNodeShape.M(-rightY);
                }
            }
            else if (leftNodeShape != null)
            {
                // Only the left shape exists, so only its U - F extent counts.
                x = System.Math.Max(x, leftNodeShape.U - leftNodeLayout.F);
            }
            return x;
        }
        public virtual void H(FZE graph, WVE layers, GVE layoutData)
        {
        }
        public virtual void D(FZE graph, WVE layers, GVE layoutData)
        {
        }
    }
}

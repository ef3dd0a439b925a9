/*
 * Maps the layout of the split graph back onto the original graph after MJB has finished. First,
 * each inner cluster node of the decomposition is brought back with XC and sized to the box around
 * all points of the edges the handler lists for it. Then each edge in the given list is re-added
 * if needed and receives end points and bends collected from the chain of handler edges that now
 * stands for it.
 */
using System;

namespace A {
    internal class QZB {
        private IZB gridHandler;
        private OFC graph;
        private IJB decomposition;
        private XGC edges;

        public QZB(IZB handler, XGC edgeList) {
            gridHandler = handler;
            graph = (OFC) gridHandler.P();
            decomposition = gridHandler.U();
            edges = edgeList;
        }

        public static void G(IZB handler, XGC edgeList) {
            QZB router = new QZB(handler, edgeList);
            router.I();
        }

        public virtual void I() {
            UpdateClusterBounds();
            RestoreEdgePaths();
        }

        private void RestoreEdgePaths() {
            VGC cursor = edges.WB();
            while (cursor.J) {
                KGC edge = cursor.EC;
                // Edges that EB reports as absent from the graph are re-added with XC before their
                // geometry is written.
                if (!graph.EB(edge)) {
                    graph.XC(edge);
                }

                TGC path;
                // For an edge the handler split in two, the TB half's points come first and the ZB
                // half's points follow, so the points where the halves meet stay in the middle as
                // bends.
                XGC split = gridHandler.SC(edge);
                if (split == null) {
                    path = BuildPath(edge);
                }
                else {
                    path = BuildPath(split.TB());
                    path.O((VCB) BuildPath(split.ZB()));
                }
                // The path's V and IC entries become the edge's two end points through QY and XY;
                // the UC and RC cells are then removed, so only the points in between are stored
                // through AY.
                graph.QY(edge, (SZ) path.V);
                graph.XY(edge, (SZ) path.IC);
                path.NC(path.UC);
                path.NC(path.RC);
                graph.AY(edge, path);
                cursor.Q();
            }
        }

        private TGC BuildPath(KGC edge) {
            TGC points = new TGC();
            XGC chain = null;
            // When the edge stands in for an original edge, the handler's O chain for that
            // original is used without the parts for which YC holds. Otherwise the edge's own
            // chain is used, or the edge alone when it has none.
            KGC original = gridHandler.LC(edge);
            if (original != null) {
                chain = gridHandler.O(original);
                VGC parts = chain.WB();
                while (parts.J) {
                    KGC part = parts.EC;
                    if (gridHandler.YC(part)) {
                        chain.Remove(part);
                    }
                    parts.Q();
                }
            }
            else {
                chain = gridHandler.O(edge);
            }
            if (chain == null) {
                chain = new XGC(edge);
            }
            // Points run from the first part's ZY point, through every part's HY points, to the
            // last part's JY point; if HY yields one point for each of two parts, the path has
            // four points.
            VGC cursor = chain.WB();
            cursor.BC();
            points.K((object) graph.ZY(cursor.EC));
            while (cursor.J) {
                KGC part = cursor.EC;
                points.O((VCB) graph.HY(part));
                cursor.Q();
            }
            cursor.MC();
            points.S(graph.JY(cursor.EC));
            return points;
        }

        private void UpdateClusterBounds() {
            FJB.G(new ClusterBoundsVisitor(this), decomposition);
        }

        private class ClusterBoundsVisitor : NWB {
            private readonly QZB outer;

            internal ClusterBoundsVisitor(QZB outer) {
                this.outer = outer;
            }

            public virtual void P(ZWB treeNode) {
                if (treeNode.R()) {
                    return;
                }
                if (!treeNode.L()) {
                    UJB entry = (UJB) treeNode;
                    DBC cluster = entry.G();
                    outer.graph.XC(cluster);
                    // The box starts inverted so that the first point sets all four extremes;
                    // points (10,20), (50,20) and (50,80) give size 40 by 60 at (10,20).
                    double minX = Double.MaxValue;
                    double maxX = Double.MinValue;
                    double minY = Double.MaxValue;
                    double maxY = Double.MinValue;
                    VGC borderEdges = outer.gridHandler.P(cluster).WB();
                    while (borderEdges.J) {
                        KGC edge = borderEdges.EC;
                        PZ points = outer.graph.LY(edge).P();
                        while (points.J) {
                            double x = points.PC.P;
                            double y = points.PC.U;
                            if (x < minX) {
                                minX = x;
                            }
                            if (x > maxX) {
                                maxX = x;
                            }
                            if (y < minY) {
                                minY = y;
                            }
                            if (y > maxY) {
                                maxY = y;
                            }
                            points.Q();
                        }
                        borderEdges.Q();
                    }
                    outer.graph.EY(cluster, maxX - minX, maxY - minY);
                    outer.graph.UY(cluster, minX, minY);
                }
            }
        }
    }
}

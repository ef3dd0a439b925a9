/*
 * Wraps a core layouter (JF) and, when the graph carries grid data, surrounds the grid with
 * temporary marked nodes and edges while the core runs. MQ looks for a grid layouter in the
 * wrapper chain via NOM and for grid data via AOM.OM. When both exist it builds the frame, hides
 * selected cell nodes, swaps the edge provider under the grid layouter's JU key for an EdgeFilter
 * and forces its FQ scope, runs the core, then undoes these changes and copies column and row
 * values. OQ splices a CanLayoutProbe into the chain and runs MQ to learn whether the core can lay
 * out the graph.
 */
namespace A
{
    using System;

    public class CXM : HX
    {
        public CXM()
        {
        }

        public CXM(MEM coreLayouter)
            : base(coreLayouter)
        {
        }

        /// <summary>
        /// Returns true when there is no core. Otherwise the probe takes the core's place for one
        /// run of MQ, so the same dummy-node setup happens as in a real layout, and the probe's OQ
        /// both puts the core back and reports the result.
        /// </summary>
        public override bool OQ(GIM graph)
        {
            if (JF == null)
            {
                return true;
            }
            CanLayoutProbe probe = new CanLayoutProbe(this);
            MQ(graph);
            return probe.OQ(graph);
        }

        /// <summary>
        /// Creates one dummy node of the given size at location, marks it in dummyMarks so it is
        /// deleted after the core runs, and returns it.
        /// </summary>
        private DLM CreateNode(FC location, double width, double height, VMM dummyMarks, GIM graph)
        {
            DLM node = graph.KM();
            dummyMarks.V(node, true);
            graph.TE(node, width, height);
            graph.SE(node, location);
            return node;
        }

        /// <summary>
        /// Returns the node already stored in corners for this point, or creates, marks, sizes and
        /// places a new one and stores it. Sharing matters because neighbouring columns or rows
        /// meet at the same coordinate, so without it each shared boundary would get two stacked
        /// nodes.
        /// </summary>
        private DLM GetCornerNode(FC center, VYO corners, double width, double height, VMM dummyMarks, GIM graph)
        {
            DLM node = (DLM)corners.I(center);
            if (node != null)
            {
                return node;
            }
            node = graph.KM();
            dummyMarks.V(node, true);
            graph.TE(node, width, height);
            graph.EE(node, center.T, center.S);
            corners.D(center, node);
            return node;
        }

        public override void MQ(GIM graph)
        {
            XCM gridLayouter = this.NOM();
            AOM grid = AOM.OM(graph);
            // Without both a grid layouter and grid data, the core runs on the unchanged graph at
            // the end.
            if (grid != null && gridLayouter != null)
            {
                VMM dummyMarks = graph.WL();
                // Bounds start at opposite extremes so the first column or row sets them.
                double minX = double.MaxValue;
                double minY = double.MaxValue;
                double maxX = double.MinValue;
                double maxY = double.MinValue;
                // Columns span from W to W + H and rows from H to H + W; e.g. columns (W 0, H 100)
                // and (W 100, H 50) give minX 0 and maxX 150.
                for (CB columns = grid.R.PM(); columns.R; columns.H())
                {
                    YOM column = (YOM)columns.LM;
                    minX = Math.Min(minX, column.W);
                    maxX = Math.Max(maxX, column.W + column.H);
                }
                for (CB rows = grid.V.PM(); rows.R; rows.H())
                {
                    POM row = (POM)rows.LM;
                    minY = Math.Min(minY, row.H);
                    maxY = Math.Max(maxY, row.H + row.W);
                }

                // Four bars of the grid layouter's KLM thickness enclose the bounding box: the
                // left and right bars are as tall as the grid, the top and bottom ones as wide,
                // e.g. thickness 10 with minX 0 puts the left bar at x = -10.
                double thickness = gridLayouter.KLM;
                this.CreateNode(new FC(minX - thickness, minY), thickness, maxY - minY, dummyMarks, graph);
                this.CreateNode(new FC(maxX, minY), thickness, maxY - minY, dummyMarks, graph);
                this.CreateNode(new FC(minX, minY - thickness), maxX - minX, thickness, dummyMarks, graph);
                this.CreateNode(new FC(minX, maxY), maxX - minX, thickness, dummyMarks, graph);

                // Keyed by position, so each boundary point gets a single node shared by the
                // column and row loops.
                VYO corners = new VYO();
                for (CB columns = grid.R.PM(); columns.R; columns.H())
                {
                    YOM column = (YOM)columns.LM;
                    DLM topLeft = this.GetCornerNode(new FC(column.W, minY), corners, thickness, thickness, dummyMarks, graph);
                    DLM topRight = this.GetCornerNode(new FC(column.W + column.H, minY), corners, thickness, thickness, dummyMarks, graph);
                    DLM bottomLeft = this.GetCornerNode(new FC(column.W, maxY), corners, thickness, thickness, dummyMarks, graph);
                    DLM bottomRight = this.GetCornerNode(new FC(column.W + column.H, maxY), corners, thickness, thickness, dummyMarks, graph);
                    // Top and bottom edges are added unconditionally; vertical edges only when SL
                    // reports false for the pair, because a boundary shared with an earlier column
                    // yields the same node pair.
                    graph.IM(topLeft, topRight);
                    graph.IM(bottomLeft, bottomRight);
                    if (!graph.SL(topLeft, bottomLeft))
                    {
                        graph.IM(topLeft, bottomLeft);
                    }
                    if (!graph.SL(topRight, bottomRight))
                    {
                        graph.IM(topRight, bottomRight);
                    }
                }
                for (CB rows = grid.V.PM(); rows.R; rows.H())
                {
                    POM row = (POM)rows.LM;
                    // Row boundaries produce corner nodes on the left and right frame at minX and
                    // maxX; every edge is guarded by SL because these pairs may repeat from
                    // neighbouring rows or coincide with column corners.
                    DLM topLeft = this.GetCornerNode(new FC(minX, row.H), corners, thickness, thickness, dummyMarks, graph);
                    DLM topRight = this.GetCornerNode(new FC(maxX, row.H), corners, thickness, thickness, dummyMarks, graph);
                    DLM bottomLeft = this.GetCornerNode(new FC(minX, row.H + row.W), corners, thickness, thickness, dummyMarks, graph);
                    DLM bottomRight = this.GetCornerNode(new FC(maxX, row.H + row.W), corners, thickness, thickness, dummyMarks, graph);
                    if (!graph.SL(topLeft, topRight))
                    {
                        graph.IM(topLeft, topRight);
                    }
                    if (!graph.SL(bottomLeft, bottomRight))
                    {
                        graph.IM(bottomLeft, bottomRight);
                    }
                    if (!graph.SL(topLeft, bottomLeft))
                    {
                        graph.IM(topLeft, bottomLeft);
                    }
                    if (!graph.SL(topRight, bottomRight))
                    {
                        graph.IM(topRight, bottomRight);
                    }
                }

                // Nodes picked by GetNodesToHide go to hider.G before the core runs, and hider.K
                // is called after it; G is only called when H is false.
                AAO hider = new AAO(graph);
                ALM hiddenNodes = this.GetNodesToHide(graph);
                if (!hiddenNodes.H)
                {
                    hider.G(hiddenNodes);
                }

                // The old provider under JU and the current FQ scope are saved first, so both can
                // be restored after the core runs; the filter is built from that saved scope
                // before FQ is overwritten with YRM.L.
                object key = gridLayouter.JU;
                LMM originalProvider = graph.JM(key);
                LMM selectionProvider = graph.JM(gridLayouter.YQ);
                sbyte scope = (sbyte)gridLayouter.FQ;
                LMM filter = new EdgeFilter(scope, originalProvider, selectionProvider, dummyMarks);
                gridLayouter.FQ = YRM.L;
                graph.TO(key, filter);
                // The core lays out the graph together with the frame nodes and edges.
                JF.MQ(graph);
                hider.K();
                // After hider.K, every node marked in dummyMarks is removed with DM, dropping the
                // frame nodes before the settings are restored.
                for (IMM nodes = graph.KL(); nodes.R; nodes.H())
                {
                    if (dummyMarks.I(nodes.JM))
                    {
                        graph.DM(nodes.JM);
                    }
                }
                gridLayouter.FQ = (YRM)scope;
                // SO removes the filter; the original provider is put back only if one existed, so
                // a key that was empty before stays empty.
                graph.SO(key);
                if (originalProvider != null)
                {
                    graph.TO(key, originalProvider);
                }
                // MO is called with the marks map once no node lookup needs it.
                graph.MO(dummyMarks);

                // Each column's W and H and each row's H and W are copied into NM and R.
                for (CB columns = grid.R.PM(); columns.R; columns.H())
                {
                    YOM column = (YOM)columns.LM;
                    column.NM = column.W;
                    column.R = column.H;
                }
                for (CB rows = grid.V.PM(); rows.R; rows.H())
                {
                    POM row = (POM)rows.LM;
                    row.NM = row.H;
                    row.R = row.W;
                }
                return;
            }
            JF.MQ(graph);
        }

        /// <summary>
        /// Collects nodes whose cell id from the AOM.L provider has T set; returns an empty list
        /// when EIO.MM is false or no such provider exists.
        /// </summary>
        private ALM GetNodesToHide(GIM graph)
        {
            ALM nodesToHide = new ALM();
            LMM cellIds = graph.JM(AOM.L);
            if (EIO.MM(graph) && cellIds != null)
            {
                for (IMM nodes = graph.KL(); nodes.R; nodes.H())
                {
                    IOM cellId = (IOM)cellIds.K(nodes.JM);
                    if (cellId != null && cellId.T)
                    {
                        nodesToHide.I(nodes.JM);
                    }
                }
            }
            return nodesToHide;
        }

        /// <summary>
        /// Walks down JF links through UIM wrappers and returns the first that is an XCM; the walk
        /// ends with null at the first layouter that is not a UIM, including a null JF.
        /// </summary>
        virtual internal XCM NOM()
        {
            MEM layouter = JF;
            while (layouter is UIM)
            {
                if (layouter is XCM)
                {
                    return (XCM)layouter;
                }
                layouter = ((UIM)layouter).JF;
            }
            return null;
        }

        /// <summary>
        /// Temporarily takes the core's place in the owner's chain. The constructor installs it, MQ
        /// asks the real core's OQ and records a false answer, and OQ must be called afterwards to
        /// put the core back. If MQ never reaches the probe, canLayout stays true.
        /// </summary>
        internal class CanLayoutProbe : HX
        {
            internal MEM core;
            internal UIM owner;
            internal bool canLayout = true;
            internal CanLayoutProbe(UIM owner)
            {
                core = owner.JF;
                owner.JF = this;
                this.owner = owner;
            }

            public override void MQ(GIM graph)
            {
                if (!core.OQ(graph))
                {
                    this.canLayout = false;
                }
            }

            public override bool OQ(GIM graph)
            {
                owner.JF = core;
                return this.canLayout;
            }
        }

        private sealed class EdgeFilter : QR
        {
            private readonly sbyte scope;
            private readonly LMM originalProvider;
            private readonly LMM selectionProvider;
            private readonly VMM dummyMarks;
            public EdgeFilter(sbyte scope, LMM originalProvider, LMM selectionProvider, VMM dummyMarks)
            {
                this.scope = scope;
                this.originalProvider = originalProvider;
                this.selectionProvider = selectionProvider;
                this.dummyMarks = dummyMarks;
            }

            /// <summary>
            /// Scope 2 rejects edges the original provider rejects and then falls through; scope 4
            /// accepts an edge when either end (R or H) is selected, ignoring dummy marks. Any
            /// other scope, and scope 2 edges that pass, are accepted unless their R end is a
            /// marked dummy node.
            /// </summary>
            public override bool I(object item)
            {
                PNM edge = (PNM)item;
                if (scope == 2 && !originalProvider.I(edge))
                {
                    return false;
                }
                if (scope == 4)
                {
                    return selectionProvider.I(edge.R) || selectionProvider.I(edge.H);
                }
                return !dummyMarks.I(edge.R);
            }
        }
    }
}

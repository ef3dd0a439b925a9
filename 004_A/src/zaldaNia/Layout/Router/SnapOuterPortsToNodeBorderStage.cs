/*
 * Moves the end points of edge paths onto the bounding box of their end nodes when they lie
 * outside it; points inside the box or on its border are left alone. ApplyLayout first runs the
 * core stage. It then walks every node and the edges at that node, testing the path's first point
 * against the source node and its last point against the target node. Points outside are handed to
 * NormalizePoint, which clamps them onto the box, and the path is written back.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

namespace zaldaNia.Layout.Router
{
    /// <summary>
    /// Adapts the bends of an edge, such that the start and end point
    /// are snapped to the node boundaries, if they are located outside.
    /// </summary>
    public class SnapOuterPortsToNodeBorderStage : LayoutStageBase
    {
        public SnapOuterPortsToNodeBorderStage()
            : base(null)
        {
        }

        public override void ApplyLayout(LayoutGraph graph)
        {
            ApplyLayoutCore(graph);
            for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node n = nc.Node;

                // An edge is met from each of its end nodes, and each visit only treats the end
                // that belongs to the current node, so both ends get checked over the whole loop.
                for (IEdgeCursor ec = n.GetEdgeCursor(); ec.Ok; ec.Next())
                {
                    Edge e = ec.Edge;

                    YList path = graph.GetPathList(e);

                    if (e.Source == n)
                    {
                        ListCell headcell = path.GetCell(0);
                        YPoint headpoint = (YPoint)headcell.Info;

                        INodeLayout nodeLayout = graph.GetNodeLayout(n);
                        double headx = headpoint.X;
                        double heady = headpoint.Y;
                        double nodex = nodeLayout.X;
                        double nodey = nodeLayout.Y;
                        double nodewidth = nodeLayout.Width;
                        double nodeheight = nodeLayout.Height;
                        // The bounds test is inclusive, so a point lying exactly on the node
                        // border counts as inside and is not moved.
                        if (!(heady >= nodey && heady <= nodey + nodeheight && headx >= nodex && headx <= nodex + nodewidth))
                        {
                            NormalizePoint(nodeLayout, headcell);
                        }
                    }

                    if (e.Target == n)
                    {
                        ListCell tailcell = path.GetCell(path.Count - 1);
                        YPoint tailpoint = (YPoint)tailcell.Info;

                        INodeLayout nodeLayout = graph.GetNodeLayout(n);
                        double tailx = tailpoint.X;
                        double taily = tailpoint.Y;
                        double nodex = nodeLayout.X;
                        double nodey = nodeLayout.Y;
                        double nodewidth = nodeLayout.Width;
                        double nodeheight = nodeLayout.Height;
                        if (!(taily >= nodey && taily <= nodey + nodeheight && tailx >= nodex && tailx <= nodex + nodewidth))
                        {
                            NormalizePoint(nodeLayout, tailcell);
                        }
                    }

                    // NormalizePoint replaces the Info of cells belonging to this same list, so
                    // writing the list back commits the new end points.
                    graph.SetPath(e, path);
                }
            }
        }

        private void NormalizePoint(INodeLayout nodeLayout, ListCell listCell)
        {
            YPoint p = (YPoint)listCell.Info;

            double nodex = nodeLayout.X;
            double nodey = nodeLayout.Y;
            double x = p.X;
            double y = p.Y;

            // Each test compares the original x and y but builds on the already updated p, so a
            // point beyond a corner keeps both clamps: for a node at (0,0) sized 40 by 20, the
            // point (50,-5) becomes (50,0) and then (40,0).
            if (y < nodey)
            {
                p = new YPoint(p.X, nodey);
                listCell.Info = p;
            }

            if (x < nodex)
            {
                p = new YPoint(nodex, p.Y);
                listCell.Info = p;
            }

			if (y > nodey + nodeLayout.Height)
            {
                p = new YPoint(p.X, nodey + nodeLayout.Height);
                listCell.Info = p;
            }

			if (x > nodex + nodeLayout.Width)
            {
                p = new YPoint(nodex + nodeLayout.Width, p.Y);
                listCell.Info = p;
            }
        }
    }
}

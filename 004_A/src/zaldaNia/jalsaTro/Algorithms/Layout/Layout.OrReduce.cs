/*
 * Lays out each connected component separately and stands in for it with its first node, resized
 * to the component's bounding box. Restore undoes this by rotating each component toward its
 * outside neighbours and shifting it to where that representative node ended up. Collapse must run
 * before Restore, because Restore reads the boxMap, hider, components and componentEdges state
 * that Collapse fills in.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace zaldaNia.jalsaTro.Algorithms.Layout
{
    /**
     * Lays out each connected component on its own and replaces it by its
     * first node, sized like the component's bounding box. The components
     * are restored, rotated and moved to the place of that node afterwards.
     */
    internal sealed partial class ComponentCollapser
    {
        internal LayoutGraph graph;
        internal INodeMap boxMap;
        internal LayoutGraphHider hider;

        internal ComponentCollapser(LayoutGraph graph)
        {
            this.graph = graph;
        }

        internal void Collapse()
        {
            // Keyed by each representative node, this map holds the laid-out bounding box, with
            // its size replaced by the representative's own original size.
            boxMap = graph.CreateNodeMap();
            hider = new LayoutGraphHider(graph);
            components = GraphConnectivity.ConnectedComponents(graph);
            componentEdges = GraphConnectivity.GetEdgeLists(graph, components);
            SubgraphLayouter layouter = new SubgraphLayouter();
            layouter.Angle = 360;

            /* lay out each component on its own and remember its bounds */
            hider.HideAll();
            for (int i = 0; i < componentEdges.Length; i++) {
                EdgeList edges = componentEdges[i];
                // Edges bring back only nodes that have an edge, so the loop below reinserts any
                // isolated nodes of the component.
                ReInsertEdges(edges.Edges());
                for (INodeCursor nc = components[i].Nodes(); nc.Ok; nc.Next()) {
                    if (!graph.Contains(nc.Node))
                        graph.ReInsertNode(nc.Node);
                }
                layouter.DoLayout(graph);
                Node representative = components[i].FirstNode();
                YDimension size = graph.GetSize(representative);
                Rectangle box = graph.GetBoundingBox();
                graph.SetSize(representative, box.Width, box.Height);
                // The box keeps its laid-out position, but its size becomes the representative's
                // original size, truncated to integers, so Restore can return the node to that
                // size.
                box.SetSize(NumberUtil.ToInt(size.Width), NumberUtil.ToInt(size.Height));
                boxMap.Set(representative, box);
                // Empties the graph so the next layout sees only the next component.
                while (!graph.Empty)
                    graph.RemoveNode(graph.FirstNode);
            }

            /* keep only the first node of each component */
            hider.UnhideAll();
            for (int i = 0; i < components.Length; i++) {
                INodeCursor nc = components[i].Nodes();
                if (!nc.Ok)
                    continue;
                // Skips the first node, which stays visible as the representative, and hides the
                // rest of the component.
                nc.Next();
                for (; nc.Ok; nc.Next())
                    hider.Hide(nc.Node);
            }
        }

        internal void Restore()
        {
            hider.UnhideAll();
            // Each node's entry holds its component number plus one, so 0 marks a node that
            // belongs to no component.
            int[] componentIds = new int[graph.NodeCount];
            for (int i = 0; i < components.Length; i++) {
                for (INodeCursor nc = components[i].Nodes(); nc.Ok; nc.Next())
                    componentIds[nc.Node.Index] = i + 1;
            }

            for (int i = 0; i < components.Length; i++) {
                NodeList component = components[i];
                Node representative = component.FirstNode();
                YPoint center = graph.GetCenter(representative);
                Rectangle box = (Rectangle)boxMap.Get(representative);
                YDimension size = graph.GetSize(representative);
                double x = center.X - size.Width / 2d;
                double y = center.Y - size.Height / 2d;
                double boxX = box.X;
                double boxY = box.Y;
                // This is the shift from the laid-out box to the representative's current top-left
                // corner: a 40x20 node centered at (100,50) has its corner at (80,40), so a box at
                // (10,5) gives dx=70 and dy=35.
                double dx = x - boxX;
                double dy = y - boxY;
                graph.SetSize(representative, box.Width, box.Height);
                graph.SetCenter(representative, 0d, 0d);

                /* direction from the neighbours in other components */
                int id = componentIds[representative.Index];
                double dirX = 0d;
                double dirY = 0d;
                // Adds up unit vectors pointing from each neighbour in another component toward
                // the representative; neighbours at the same center are skipped to avoid dividing
                // by zero.
                for (IEdgeCursor ec = representative.Edges(); ec.Ok; ec.Next()) {
                    Node opposite = ec.Edge.Opposite(representative);
                    if (componentIds[opposite.Index] == id)
                        continue;
                    double ex = center.X - graph.GetCenterX(opposite);
                    double ey = center.Y - graph.GetCenterY(opposite);
                    double length = Math.Sqrt(ex * ex + ey * ey);
                    if (length > 0d) {
                        ex /= length;
                        ey /= length;
                        dirX += ex;
                        dirY += ey;
                    }
                }
                // A zero sum leaves the component unrotated. Otherwise the normalised sum serves
                // as the cosine and sine, so a single neighbour directly to the left gives (1,0),
                // which is no rotation.
                if (dirX != 0d || dirY != 0d) {
                    double length = Math.Sqrt(dirX * dirX + dirY * dirY);
                    dirX /= length;
                    dirY /= length;
                    Rotate(component.Nodes(), dirX, dirY);
                }

                for (INodeCursor nc = component.Nodes(); nc.Ok; nc.Next())
                    graph.MoveBy(nc.Node, dx, dy);
            }

            graph.DisposeNodeMap(boxMap);
            componentEdges = null;
            components = null;
            hider = null;
        }

        internal void Rotate(INodeCursor nodes, double cos, double sin)
        {
            nodes.ToFirst();
            while (nodes.Ok) {
                Node v = nodes.Node;
                double x = graph.GetCenterX(v);
                double y = graph.GetCenterY(v);
                // This is the standard rotation about the origin: (x·cos − y·sin, x·sin + y·cos).
                graph.SetCenter(nodes.Node, x * cos - sin * y, x * sin + cos * y);
                nodes.Next();
            }
        }

        internal void ReInsertEdges(IEdgeCursor edges)
        {
            edges.ToFirst();
            for (; edges.Ok; edges.Next()) {
                Edge e = edges.Edge;
                // Neighbouring edges share endpoints, so the Contains checks keep a node or edge
                // from being reinserted twice.
                if (!graph.Contains(e.Source))
                    graph.ReInsertNode(e.Source);
                if (!graph.Contains(e.Target))
                    graph.ReInsertNode(e.Target);
                if (!graph.Contains(e))
                    graph.ReInsertEdge(e);
            }
        }
    }
}

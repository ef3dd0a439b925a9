using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;


namespace zaldaNia.Layout.Grouping
{
    /// <summary>
    /// Handles graph components that do not contain non-group nodes, i.e. induced subgraphs in the
    /// grouped graph that consist only of group nodes.
    /// </summary>
    /// <remarks>
    /// If the grid spacing is set (to a non-zero value) the group nodes are placed on grid positions.
    /// </remarks>
    public class IsolatedGroupComponentLayout : ComponentLayout
    {
        private GroupingSupport groupingSupport;
        private MinimumSizeGroupBoundsCalculator minimumSizeGroupBoundsCalculator;

        /// <summary> Initializes a new IsolatedGroupComponentLayout instance.</summary>
        /// <param name="coreLayouter"> the core layouter.</param>       
        public IsolatedGroupComponentLayout(ILayoutAlgorithm coreLayouter=null) : base(coreLayouter)
        {
            minimumSizeGroupBoundsCalculator = new MinimumSizeGroupBoundsCalculator();
        }

        /// <summary>
        /// Find graph components in the graph and set group IDs accordingly.
        /// </summary>
        /// <param name="graph">the graph to find components for.</param>
        /// <param name="compNumber">node map to be set to the component number for each node.</param>
        /// <returns>the number of components found.</returns>
        protected virtual int FindIsolatedGraphComponents(LayoutGraph graph, INodeMap compNumber)
        {
            // Descendants are reversed so inner groups are visited before the groups that contain
            // them and get lower component numbers.
            NodeList nl = groupingSupport.GetDescendants(groupingSupport.Root);
            nl.Reverse();

            int comp;

            for (INodeCursor nc1 = graph.GetNodeCursor(); nc1.Ok; nc1.Next())
            {
                // -1 marks a node as not yet assigned; MarkDescendants only claims nodes still at
                // -1, so each node lands in exactly one component.
                compNumber.SetInt(nc1.Node, -1);
            }

            comp = 0;

            for (INodeCursor nc2 = nl.Nodes(); nc2.Ok; nc2.Next())
            {
                Node n = nc2.Node;

                // Only groups with no edges crossing their border form their own component; a
                // group claiming no new node gets no number.
                if (groupingSupport.IsGroupNode(n) && groupingSupport.GetEdgesGoingIn(n).IsEmpty()
                    && groupingSupport.GetEdgesGoingOut(n).IsEmpty() && MarkDescendants(graph, n, compNumber, comp) > 0)
                {
                    comp++;
                }
            }

            // Passing null collects the top-level nodes not yet claimed into one last component,
            // the one with the highest number.
            if (MarkDescendants(graph, null, compNumber, comp) > 0)
            {
                comp++;
            }

            return comp;
        }

        /// <summary>
        /// Returns how many nodes were newly numbered. Children already numbered are skipped along
        /// with their subtrees, so inner components stay intact.
        /// </summary>
        internal virtual int MarkDescendants(Graph graph, Node root, INodeMap compNum, int comp)
        {
            int cnt = 0;
            for (INodeCursor nc = groupingSupport.GetChildren(root).Nodes(); nc.Ok; nc.Next())
            {
                Node n = nc.Node;
                if (compNum.GetInt(n) < 0)
                {
                    compNum.SetInt(n, comp);
                    cnt++;
                    if (groupingSupport.IsGroupNode(n))
                    {
                        cnt += MarkDescendants(graph, n, compNum, comp);
                    }
                }
            }
            return cnt;
        }

        public override void ApplyLayout(LayoutGraph graph)
        {
            // An empty graph returns early, before any grouping support or node map is created.
            if (graph.Empty)
            {
                return;
            }

            // A grid spacing of zero or less means no grid alignment at the end.
            double gridSpacing = GridSpacing;

            groupingSupport = new GroupingSupport(graph);

            minimumSizeGroupBoundsCalculator.ConsiderNodeLabels = ConsiderLabels;
            minimumSizeGroupBoundsCalculator.ConsiderEdgeLabels = ConsiderLabels;

            // assign to each node the number of the component to which it belongs
            INodeMap compNum = graph.CreateNodeMap();
            int comps = FindIsolatedGraphComponents(graph, compNum);

            // build node and edge lists for each component
            NodeList[] CompNodes = new NodeList[comps];
            EdgeList[] CompEdges = new EdgeList[comps];
            YRectangle[] CompBbs = new YRectangle[comps];
            Node[] CompGnodes = new Node[comps]; /* map of component number to group node */
            int i;

            for (i = 0; i < comps; i++)
            {
                CompNodes[i] = new NodeList();
                CompEdges[i] = new EdgeList();
            }

            for (IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
            {
                Edge e = ec.Edge;
                CompEdges[compNum.GetInt(e.Source)].Add(e);
                // Everything is hidden first so each component can be unhidden and laid out alone
                // by the base layout.
                graph.Hide(e);
            }

            for (INodeCursor nc1 = graph.GetNodeCursor(); nc1.Ok; nc1.Next())
            {
                Node n = nc1.Node;
                // Every node has a component number by now, since the last component gathers all
                // unclaimed top-level nodes.
                CompNodes[compNum.GetInt(n)].Add(n);
                graph.Hide(nc1.Node);
            }
            /* layout each node-component separately */
            for (int c = 0; c < comps; c++)
            {
                // unhide the current component
                for (INodeCursor nc2 = CompNodes[c].Nodes(); nc2.Ok; nc2.Next())
                {
                    graph.Unhide(nc2.Node);
                }

                for (IEdgeCursor ec1 = CompEdges[c].Edges(); ec1.Ok; ec1.Next())
                {
                    graph.Unhide(ec1.Edge);
                }

                /* invoke layout algorithm */
                base.ApplyLayout(graph);

                for (INodeCursor nc3 = graph.GetNodeCursor(); nc3.Ok; nc3.Next())
                {
                    // The enclosing group of this component is the first parent with a higher
                    // component number, because enclosing groups are numbered after their
                    // contents.
                    Node gn = groupingSupport.GetParent(nc3.Node);
                    if (gn != null && compNum.GetInt(gn) > c)
                    {
                        // now we found a group node with an index higher than the index of the current component
                        CompGnodes[c] = gn;
                        break;
                    }
                }

                /* build boundingbox for group node */
                if (CompGnodes[c] != null)
                {
                    /* graph */
                    IntRectangle _localRect = graph.GetBoundingBoxInternal();
                    /* component */
                    Rectangle2D cbb = minimumSizeGroupBoundsCalculator.CalculateBounds(graph, CompGnodes[c], groupingSupport.GetChildren(CompGnodes[c]));
                    // now map this to grid if a grid spacing is set and align the center with the grid
                    double dx = gridSpacing > 0 ? (LangSupport.RoundToLong(cbb.CenterX / gridSpacing) * gridSpacing) - cbb.CenterX : 0;
                    // dx and dy move the bounds center onto the nearest grid point. The bounds
                    // grow by twice the shift on one side so the center lands there. Example:
                    // spacing 10, center X 23 gives dx -3, so X drops by 6, width grows by 6 and
                    // the center becomes 20.
                    double dy = gridSpacing > 0 ? (LangSupport.RoundToLong(cbb.CenterY / gridSpacing) * gridSpacing) - cbb.CenterY : 0;

                    if (dx < 0)
                    {
                        cbb.SetFrame(cbb.X + 2 * dx, cbb.Y, cbb.Width - 2 * dx, cbb.Height);
                    } else
                    {
                        cbb.SetFrame(cbb.X, cbb.Y, cbb.Width + 2 * dx, cbb.Height);
                    }

                    if (dy < 0)
                    {
                        cbb.SetFrame(cbb.X, cbb.Y + 2 * dy, cbb.Width, cbb.Height - 2 * dy);
                    }
                    else {
                        cbb.SetFrame(cbb.X, cbb.Y, cbb.Width, cbb.Height + 2 * dy);
                    }

                    // The rectangle takes its origin from the grid-adjusted bounds but its size
                    // from the component's plain bounding box; SetOrigin later uses it as the
                    // reference for moving the contents.
                    CompBbs[c] = new YRectangle(cbb.X, cbb.Y, _localRect.width2, _localRect.height2);
                    // Setting the group size here makes the group a correctly sized ordinary node
                    // when the next, enclosing component is laid out.
                    graph.SetSize(CompGnodes[c], cbb.Width, cbb.Height);
                }

                /* hide nodes and edges */

                for (IEdgeCursor ec2 = CompEdges[c].Edges(); ec2.Ok; ec2.Next())
                {
                    graph.Hide(ec2.Edge);
                }

                for (INodeCursor nc4 = CompNodes[c].Nodes(); nc4.Ok; nc4.Next())
                {
                    graph.Hide(nc4.Node);
                }
            }

            /* unhide all component nodes */
            for (i = 0; i < comps; i++)
            {
                for (INodeCursor nc5 = CompNodes[i].Nodes(); nc5.Ok; nc5.Next())
                {
                    graph.Unhide(nc5.Node);
                }
            }

            /* unhide all component edges */
            for (i = 0; i < comps; i++)
            {
                for (IEdgeCursor ec3 = CompEdges[i].Edges(); ec3.Ok; ec3.Next())
                {
                    graph.Unhide(ec3.Edge);
                }
            }

            // The loop starts at comps - 2 because the last component is the top level and has no
            // group to follow.
            if (gridSpacing <= 0)
            {
                /* without grid */
                for (i = comps - 2; i >= 0; i--)
                {
                    Node gn = CompGnodes[i];

                    SetOrigin(graph, CompNodes[i], CompEdges[i], graph.GetLocation(gn), CompBbs[i]);
                }
            } else
            {
                /* align with grid */
                for (i = comps - 2; i >= 0; i--)
                {
                    Node gn = CompGnodes[i];


                    // The next lines should stay like this, because rounding prevents overlaps. Ceil() does
                    // not work here, because of wrong calculations for negative doubles, i.e. if a+0.5
                    // and a-0.5  both belong to line a.
                    double newX = LangSupport.RoundToLong((graph.GetX(gn) - CompBbs[i].X) / gridSpacing) * gridSpacing;
                    // The group's offset from the stored origin is rounded to whole grid steps, so
                    // contents move in grid multiples relative to that origin.
                    double newY = LangSupport.RoundToLong((graph.GetY(gn) - CompBbs[i].Y) / gridSpacing) * gridSpacing;
                    double gnx = CompBbs[i].X + newX;
                    double gny = CompBbs[i].Y + newY;
                    SetOrigin(graph, CompNodes[i], CompEdges[i], new YPoint(gnx, gny), CompBbs[i]);
                }
            }
            // The grouping support and node map are released only on the normal path; an exception
            // earlier skips this cleanup.
            groupingSupport.Dispose();
            graph.DisposeNodeMap(compNum);
        }
    }
}

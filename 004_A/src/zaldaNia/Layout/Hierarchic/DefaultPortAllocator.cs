/*
 * Places the end points of edges on the sides of nodes in a layered drawing. AssignPorts first
 * splits each same-layer edge at a temporary dummy node and records every node's layer and
 * position. It then walks the layers node by node, orders each node's incoming and outgoing edges
 * with the comparers, and spreads them over side cells whose gaps and spacing come from the
 * border-gap and distance methods (with a grid variant). Edges that share a port group copy the
 * point of the group's first edge. Finally the split edges take their points and constraints back
 * from the dummy edges, and the dummy nodes are removed.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Layout.Hierarchic {
    /// <summary>
    /// A default implementation of the <see cref="IPortAllocator"/> interface.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class uses the information stored in the <see cref="PortConstraint"/> instances
    /// that are associated with edge endpoints - using the <see cref="ILayoutDataProvider"/>
    /// interface - to determine the precise positions of edge endpoints.
    /// </para>
    /// </remarks>
    public class DefaultPortAllocator : IPortAllocator {
        /// <summary>
        /// Self-loop router asked for extra per-side cells. AssignPorts calls it for every node
        /// without a null check, so SetSelfloopSupport has to run before AssignPorts is used on a
        /// graph with nodes.
        /// </summary>
        private HierarchicSelfLoopRouter selfloopSupport;
        /// <summary>
        /// Grid snapper that decides whether ports go to grid positions. Many paths dereference it
        /// without a null check, so SetGridSupport has to run before AssignPorts.
        /// </summary>
        private GridSnapper gridSupport;

        internal virtual void SetSelfloopSupport(HierarchicSelfLoopRouter selfloopSupport) {
            this.selfloopSupport = selfloopSupport;
        }

        internal virtual void SetGridSupport(GridSnapper gridSupport) {
            this.gridSupport = gridSupport;
        }

        /// <summary>
        /// Read only by gridReferencePoint, together with mirrorMask, to turn a descriptor's grid
        /// reference into the current layout orientation.
        /// </summary>
        private sbyte layoutOrientation;

        private int mirrorMask;

        /// <summary>
        /// Fallback ratio in GetPortBorderGapRatio for nodes without a descriptor. With 0.5 the gap
        /// at each end of a side is half the distance between two neighbouring ports.
        /// </summary>
        private double defaultPortBorderGapRatio = 0.5;


        internal virtual void SetLayoutOrientation(sbyte layoutOrientation) {
            this.layoutOrientation = layoutOrientation;
        }

        internal virtual void SetMirrorMask(int mirrorMask) {
            this.mirrorMask = mirrorMask;
        }

        ///<summary>
        ///Sets and gets the default ratio used to compute the gap between the border of the node and the first and last port at a node side.
        ///</summary>
        /// <exception cref="System.ArgumentException">if the ratio is smaller than zero.</exception>
        /// <remarks>
        /// This value is used for nodes that have no <see cref="NodeLayoutDescriptor"/>.
        /// </remarks>
        public virtual double DefaultPortBorderGapRatio {
            // Only negative values are rejected. Positive infinity is accepted, and
            // GetPortBorderGap then puts the ports at the middle of the side.
            set {
                if (value < 0.0) {
                    throw new System.ArgumentException("Border gap ratio must be non-negative: " + value.ToString());
                }
                defaultPortBorderGapRatio = value;
            }
            get { return defaultPortBorderGapRatio; }
        }

        public virtual void AssignPorts(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory) {
            // List of dummy nodes for same layer edges...
            IList<object> yList = new ObjectArrayList(64);
            // to determine the total number of ports needed...
            int totalSameLayerEdgeCount = 0;
            // Each same-layer edge is reported by both its end nodes, so this sum counts each edge
            // twice. The code below therefore halves it.
            INodeCursor nc = graph.GetNodeCursor();
            while (nc.Ok) {
                INodeData nodeData = layoutDataProvider.GetNodeData(nc.Node);
                totalSameLayerEdgeCount += nodeData.SameLayerEdgeCount();
                nc.Next();
            }
            // There is one slot per original node and one per dummy node, and one dummy node is
            // created per same-layer edge. This relies on the new nodes getting indices from
            // graph.N upward.
            int[] layerArray = new int[graph.N + totalSameLayerEdgeCount / 2];
            int[] positionInLayerArray = new int[graph.N + totalSameLayerEdgeCount / 2];
            int originalNodeCount = graph.N;
            // Indexed by dummy node index minus originalNodeCount, so the restore loop at the end
            // can find the same-layer edge each dummy stands for.
            Edge[] sameLayerEdges = new Edge[totalSameLayerEdgeCount / 2];
            // used to determine how much need to insert... so at least 2 edges
            int maxRequiredNodeSideLength = 2;
            for (int i = 0; i < layers.Size(); i++) {
                ILayer layer = layers.GetLayer(i);
                int positionInLayer = 0;
                var listCell = layer.List.FirstCell;
                while (listCell != null) {
                    Node node = (Node)listCell.Info;
                    // store its layer and position in layer
                    layerArray[node.Index] = i;
                    positionInLayerArray[node.Index] = positionInLayer;

                    INodeData nodeData = layoutDataProvider.GetNodeData(node);
                    if (nodeData.SameLayerEdgeCount() > 0) {
                        // Break up same layer edges by inserting dummy nodes for 
                        // each edge at the right end of the edge
                        var cell = nodeData.FirstSameLayerEdgeCell;
                        while (cell != null) {
                            var edge = (Edge)cell.Info;
                            // only do this for one end of each edge!
                            if (edge.Source == node) {
                                // The new node is kept in yList so the restore loop can rebuild
                                // the original edge and remove the node.
                                Node newNode = graph.CreateNode();
                                IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
                                yList.Add(newNode);
                                // For an upper same-layer edge both dummy edges leave the new
                                // node, so the node has only out-edges. In the other branch both
                                // dummy edges end at it, so it has only in-edges. The restore loop
                                // tells the two cases apart by OutDegree.
                                if (edgeData.UpperSameLayerEdge) {
                                    itemFactory.CreateReverseDummyEdge(newNode, node, edge, false, true);
                                    Node targetNode = edge.Target;
                                    itemFactory.CreateDummyEdge(newNode, targetNode, edge, false, true);
                                    // The target gains an in-edge here, so its new in-degree may
                                    // be the largest side length seen.
                                    maxRequiredNodeSideLength = System.Math.Max(maxRequiredNodeSideLength, targetNode.InDegree);
                                } else {
                                    itemFactory.CreateDummyEdge(node, newNode, edge, true, false);
                                    Node targetNode = edge.Target;
                                    itemFactory.CreateReverseDummyEdge(targetNode, newNode, edge, true, false);
                                    maxRequiredNodeSideLength = System.Math.Max(maxRequiredNodeSideLength, targetNode.OutDegree);
                                }
                                // Keeps the buffer at least two long, as the initial value also
                                // does.
                                maxRequiredNodeSideLength = System.Math.Max(2, maxRequiredNodeSideLength);
                                // A dummy node has no real position in a layer. It is marked with
                                // -1, and its layer is stored as -(i + 1). For example a dummy
                                // from layer 0 gets -1 and one from layer 2 gets -3, so the layer
                                // can be recovered and never collides with a real layer index.
                                positionInLayerArray[newNode.Index] = -1;
                                layerArray[newNode.Index] = -(i + 1);
                                sameLayerEdges[newNode.Index - originalNodeCount] = edge;
                            }
                            cell = cell.Succ();
                        }
                    }
                    // The node's own degree also bounds how many of its edges go into nodeEdges at
                    // once.
                    maxRequiredNodeSideLength = System.Math.Max(maxRequiredNodeSideLength, System.Math.Max(node.InDegree, node.OutDegree));
                    listCell = listCell.Succ();
                    positionInLayer++;
                }
            }

            // For each edge we store where the strong port constraint points to
            // -1 -> West
            //  0 -> NONE
            //  1 -> East
            sbyte[] sourceConstraints = new sbyte[graph.E];
            // Allocated after the dummy edges exist, so graph.E includes them and their indices
            // are in range.
            sbyte[] targetConstraints = new sbyte[graph.E];
            // Per-end rank of an edge among the ports of its node, written during the second pass.
            // A value of 0 means not yet placed, and that is what sortUnplacedEdges tests.
            int[] sourceConstraintPositions = new int[graph.E];
            int[] targetConstraintPositions = new int[graph.E];

            // These comparers keep references to the arrays above. The constraint and position
            // values written later in this method are therefore seen by comparisons made for later
            // nodes.
            EdgeOrderComparers rightFirst =
                    EdgeOrderComparers.CreateFromLayers(graph, layers, layoutDataProvider, layerArray, positionInLayerArray, sourceConstraints, sourceConstraintPositions, targetConstraints, targetConstraintPositions, 1, 0);
            // Only the array sorts below use the four comparers built from rightFirst. The list
            // passes use the two built from leftFirst.
            IComparer<object> superSourceComparer = rightFirst.CreatePortComparer(true, layoutDataProvider);
            IComparer<object> superTargetComparer = rightFirst.CreatePortComparer(false, layoutDataProvider);
            IComparer<object> sourceComparer = rightFirst.CreateOrderComparer(true);
            IComparer<object> targetComparer = rightFirst.CreateOrderComparer(false);

            EdgeOrderComparers leftFirst =
                    EdgeOrderComparers.Create(layerArray, positionInLayerArray, sourceConstraints, sourceConstraintPositions, targetConstraints, targetConstraintPositions, 3, 3);

            IComparer<object> inEdgeComparer = leftFirst.CreateOrderComparer(true);
            IComparer<object> outEdgeComparer = leftFirst.CreateOrderComparer(false);

            // Reused for every node's in-edges and then its out-edges. Its length comes from
            // maxRequiredNodeSideLength.
            Edge[] nodeEdges = new Edge[maxRequiredNodeSideLength];
            // sortedEdges is refilled for each batch by fillList. spareCells keeps the list cells
            // left over from longer earlier batches so they can be reused.
            YList sortedEdges = new YList();
            YList spareCells = new YList();
            // Maps each port-grouped edge to the first edge met with the same group key.
            // sourceToUpper is used when the grouped end is the source, targetToUpper when it is
            // the target.
            IEdgeMap sourceToUpper = Maps.CreateHashedEdgeMap();
            IEdgeMap targetToUpper = Maps.CreateHashedEdgeMap();
            // Maps a port group key to the first edge found for it. Later edges with an equal key
            // are not placed themselves. They copy that edge's point after the node's edges are
            // placed.
            IDataMap dataToEdge = Maps.CreateHashedDataMap();

            for (int i = 0; i < layers.Size(); i++) {
                ILayer layer = layers.GetLayer(i);
                int positionInLayer = 0;
                var listCell = layer.List.FirstCell;
                while (listCell != null) {
                    Node node = (Node)listCell.Info;

                    // edges sharing a port group
                    EdgeList processedEdges = new EdgeList();
                    // Finds port groups before placement. Grouped edges are left out of nodeEdges
                    // below and handled by the processedEdges loop at the end of this node.
                    IEdgeCursor nec = node.GetEdgeCursor();
                    while (nec.Ok) {

                        Edge edge = nec.Edge;
                        PortGroupHelper.PortGroupKey groupKey;
                        groupKey = PortGroupHelper.CreatePortGroupKey(node, edge, layoutDataProvider);
                        if (groupKey != null) {
                            Edge firstEdge = (Edge)dataToEdge.Get(groupKey);
                            if (firstEdge != null) {
                                if (edge.Source == node) {
                                    sourceToUpper.Set(edge, firstEdge);
                                } else {
                                    targetToUpper.Set(edge, firstEdge);
                                }
                                processedEdges.Add(edge);
                            } else {
                                dataToEdge.Set(groupKey, edge);
                            }
                        }
                        nec.Next();
                    }

                    // Extra cells per side for this node's self loops. They are null when the
                    // router has no information for the node.
                    IEdgeStore selfLoopCells = null;
                    if (selfloopSupport.HasNodeInfo(node)) {
                        selfLoopCells = selfloopSupport.GetNodeInfo(graph, node, layoutDataProvider);
                    }

                    // only do it for dummies or regular nodes
                    switch (layoutDataProvider.GetNodeData(node).Type) {
                        case NodeDataType.Normal:
                        case NodeDataType.GroupBegin:
                        case NodeDataType.GroupEnd:
                            // Only normal and group-boundary nodes get ports from here. Other node
                            // types fall out of the switch with nothing placed, and only their
                            // port-grouped edges are handled afterwards.
                            CollapsedNodeSides cells = new CollapsedNodeSides(node, graph, gridSupport, layoutDataProvider);

                            // incoming edges
                            IGraphNetwork inCenter = cells.GetLayerNetwork(0);
                            IGraphNetwork inEast = cells.GetNetwork(1);
                            IGraphNetwork inWest = cells.GetTargetNetwork(3);
                            int inCount = 0;
                            // Grouped in-edges are skipped because they reuse the point of their
                            // group's first edge.
                            for (Edge inEdge = node.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge) {
                                if (targetToUpper.Get(inEdge) == null) {
                                    nodeEdges[inCount++] = inEdge;
                                }
                            }
                            if (inCount > 0) {
                                // Two passes over the same range, where the second sort decides
                                // the final order.
                                ArraySorter.SortArrayRange(nodeEdges, 0, inCount, superTargetComparer);
                                ArraySorter.SortArrayRange(nodeEdges, 0, inCount, targetComparer);
                                // Copies the sorted array into the linked list, because the next
                                // two steps move cells within the list.
                                fillList(sortedEdges, spareCells, nodeEdges, inCount);
                                sortUnplacedEdges(sortedEdges, inEdgeComparer, targetConstraints, targetConstraintPositions);
                                // For in-edges this is called with source = false, so edges with
                                // no fixed side get North, West or East constraints.
                                assignPreferredSides(itemFactory, sortedEdges, inEdgeComparer, targetConstraints, targetConstraintPositions, false, layoutDataProvider);
                                int position = 0;
                                for (ListCell cell = sortedEdges.FirstCell; cell != null; cell = cell.Succ()) {
                                    Edge edge = (Edge)cell.Info;
                                    PortConstraint portConstraint = layoutDataProvider.GetEdgeData(edge).TargetPortConstraint;
                                    // For in-edges: a constraint on East or West sends the edge to
                                    // that side. Null, any-side and North constraints go to the
                                    // centre cell. Strong constraints only record the direction
                                    // and are not added to any cell.
                                    if (portConstraint != null && !portConstraint.AtAnySide && !portConstraint.AtNorth) {
                                        if (portConstraint.AtEast) {
                                            if (!portConstraint.Strong) {
                                                inEast.AddEdge(edge);
                                            }
                                            targetConstraints[edge.Index] = 1;
                                        } else if (portConstraint.AtWest) {
                                            if (!portConstraint.Strong) {
                                                // Prepending reverses the order of the edges on this
                                                // cell compared with sortedEdges.
                                                inWest.PrependEdge(edge);
                                            }
                                            targetConstraints[edge.Index] = -1;
                                        }
                                    } else {
                                        if (portConstraint == null || !portConstraint.Strong) {
                                            inCenter.AddEdge(edge);
                                        }
                                        targetConstraints[edge.Index] = 0;
                                    }
                                    // Positions start at 1 and count up by one, so three in-edges
                                    // get 1, 2 and 3. Zero is kept for unplaced edges.
                                    targetConstraintPositions[edge.Index] = ++position;
                                }
                            }

                            // outgoing edges
                            IGraphNetwork outCenter = cells.GetLayerNetwork(2);
                            // For out-edges the east edges go into the target network of side 1
                            // and the west edges into the plain network of side 3. This mirrors
                            // the in-edge lines above.
                            IGraphNetwork outEast = cells.GetTargetNetwork(1);
                            IGraphNetwork outWest = cells.GetNetwork(3);
                            int outCount = 0;
                            for (Edge outEdge = node.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge) {
                                if (sourceToUpper.Get(outEdge) == null) {
                                    nodeEdges[outCount++] = outEdge;
                                }
                            }
                            if (outCount > 0) {
                                ArraySorter.SortArrayRange(nodeEdges, 0, outCount, superSourceComparer);
                                ArraySorter.SortArrayRange(nodeEdges, 0, outCount, sourceComparer);
                                fillList(sortedEdges, spareCells, nodeEdges, outCount);
                                sortUnplacedEdges(sortedEdges, outEdgeComparer, sourceConstraints, sourceConstraintPositions);
                                assignPreferredSides(itemFactory, sortedEdges, outEdgeComparer, sourceConstraints, sourceConstraintPositions, true, layoutDataProvider);
                                int position = 0;
                                ListCell cell = sortedEdges.FirstCell;
                                while (cell != null) {
                                    Edge edge = (Edge)cell.Info;
                                    PortConstraint portConstraint = layoutDataProvider.GetEdgeData(edge).SourcePortConstraint;
                                    // Same split as for in-edges, but the centre case covers null,
                                    // any-side and South constraints. Centre edges are prepended
                                    // here, whereas in-edges are appended.
                                    if (portConstraint != null && !portConstraint.AtAnySide && !portConstraint.AtSouth) {
                                        if (portConstraint.AtEast) {
                                            if (!portConstraint.Strong) {
                                                outEast.AddEdge(edge);
                                            }
                                            sourceConstraints[edge.Index] = 1;
                                        } else if (portConstraint.AtWest) {
                                            if (!portConstraint.Strong) {
                                                outWest.PrependEdge(edge);
                                            }
                                            sourceConstraints[edge.Index] = -1;
                                        }
                                    } else {
                                        if (portConstraint == null || !portConstraint.Strong) {
                                            outCenter.PrependEdge(edge);
                                        }
                                        sourceConstraints[edge.Index] = 0;
                                    }
                                    // Each out-edge advances the counter twice, so three out-edges
                                    // get positions 1, 3 and 5.
                                    sourceConstraintPositions[edge.Index] = ++position;
                                    cell = cell.Succ();
                                    position++;
                                }
                            }

                            // Each side has three cells: the network, the layer network and the
                            // target network. Their edges together, plus any self-loop cells,
                            // share the side's length.
                            for (int side = 0; side < 4; side++) {
                                IGraphNetwork sideStatus0 = cells.GetNetwork(side);
                                IGraphNetwork sideStatus1 = cells.GetLayerNetwork(side);
                                IGraphNetwork sideStatus2 = cells.GetTargetNetwork(side);
                                // Usable length of the side. It is reduced below when the edge
                                // thicknesses fit.
                                double requestedWidth = cells.GetWeight(side);
                                int numPrioCells = sideStatus0.EdgeCount() + sideStatus1.EdgeCount() + sideStatus2.EdgeCount();

                                IGraphNetwork additionalCell0 = null;
                                IGraphNetwork additionalCell1 = null;
                                IGraphNetwork additionalCell2 = null;

                                if (selfLoopCells != null) {
                                    additionalCell0 = selfLoopCells.GetNetwork(side);
                                    additionalCell1 = selfLoopCells.GetLayerNetwork(side);
                                    additionalCell2 = selfLoopCells.GetTargetNetwork(side);
                                    numPrioCells += additionalCell0.EdgeCount() + additionalCell1.EdgeCount() +
                                                      additionalCell2.EdgeCount();
                                }

                                // thick edges take up space on the side unless they do not fit
                                if (shouldBeNaturalPortGapDisabled(node, layoutDataProvider)) {
                                    // Thickness is only taken into account without grid snapping
                                    // or with the default grid port assignment.
                                    if (!gridSupport.IsEnabled() || gridSupport.GetPortAssignment(node, graph) == PortAssignmentMode.Default) {
                                        double thicknessSum = 0d;
                                        thicknessSum += sumThickness(sideStatus0.Edges(), layoutDataProvider);
                                        thicknessSum += sumThickness(sideStatus1.Edges(), layoutDataProvider);
                                        thicknessSum += sumThickness(sideStatus2.Edges(), layoutDataProvider);
                                        if (additionalCell0 != null) {
                                            thicknessSum += sumThickness(additionalCell0.Edges(), layoutDataProvider);
                                            thicknessSum += sumThickness(additionalCell1.Edges(), layoutDataProvider);
                                            thicknessSum += sumThickness(additionalCell2.Edges(), layoutDataProvider);
                                        }
                                        // If the thicknesses fit, they are removed from the length
                                        // that gaps are spread over. For example, a side of 60
                                        // with edges of thickness 4 and 6 leaves 50. Otherwise
                                        // thickness is switched off for every cell on the side,
                                        // which assumes each cell is a ThicknessAwareNodeLayout.
                                        if (thicknessSum <= requestedWidth) {
                                            requestedWidth -= thicknessSum;
                                        } else {
                                            // the sum of all edge thickness' exceeds the side length
                                            ((ThicknessAwareNodeLayout)sideStatus0).SetThicknessEnabled(false);
                                            ((ThicknessAwareNodeLayout)sideStatus1).SetThicknessEnabled(false);
                                            ((ThicknessAwareNodeLayout)sideStatus2).SetThicknessEnabled(false);
                                            if (additionalCell0 != null) {
                                                ((ThicknessAwareNodeLayout)additionalCell0).SetThicknessEnabled(false);
                                                ((ThicknessAwareNodeLayout)additionalCell1).SetThicknessEnabled(false);
                                                ((ThicknessAwareNodeLayout)additionalCell2).SetThicknessEnabled(false);
                                            }
                                        }
                                    }
                                }

                                // Compute layout for border port distance
                                if (numPrioCells > 0) {
                                    // Gap between each end of the side and its first or last port,
                                    // computed from the number of edges and the side length.
                                    double npg = GetPortBorderGap(graph, layoutDataProvider, node, side, requestedWidth, numPrioCells);

                                    double minWithBorderDistance;
                                    double maxWithBorderDistance;

                                    if (gridSupport.IsEnabled() && gridSupport.GetPortAssignment(node, graph) != PortAssignmentMode.Default) {
                                        NodeLayoutDescriptor nodeLayoutDescriptor = layoutDataProvider.GetNodeData(node).NodeLayoutDescriptor;
                                        // Sides 2 and 3 swap the two grid results, so min and max
                                        // refer to the other end of the side there.
                                        if (side != 3 && side != 2) {
                                            minWithBorderDistance = computeMinNPGDistance(graph, node, npg, requestedWidth, side, numPrioCells, nodeLayoutDescriptor);
                                            maxWithBorderDistance = computeMaxNPGDistance(graph, node, npg, requestedWidth, side, numPrioCells, nodeLayoutDescriptor);
                                        } else {
                                            minWithBorderDistance = computeMaxNPGDistance(graph, node, npg, requestedWidth, side, numPrioCells, nodeLayoutDescriptor);
                                            maxWithBorderDistance = computeMinNPGDistance(graph, node, npg, requestedWidth, side, numPrioCells, nodeLayoutDescriptor);
                                        }
                                    } else {
                                        // Without a special grid assignment both ends use the same
                                        // gap.
                                        minWithBorderDistance = maxWithBorderDistance = npg;
                                    }
                                    double avgBorderDistance = (minWithBorderDistance + maxWithBorderDistance) * 0.5;
                                    // Spacing between neighbouring ports, based on the mean of the
                                    // two end gaps.
                                    double defaultDistanceIncrement = GetPortDistanceDelta(graph, layoutDataProvider, node, side, requestedWidth, numPrioCells, avgBorderDistance);
                                    sideStatus0.SetSpacingAndBottomPadding(defaultDistanceIncrement);
                                    sideStatus1.SetSpacingAndBottomPadding(defaultDistanceIncrement);
                                    sideStatus2.SetSpacingAndBottomPadding(defaultDistanceIncrement);

                                    // divid acceptable ports by number of additional requested ports
                                    if (sideStatus0 is GridSpacedPortLocator) {
                                        // Counts the grid slots between the two gaps. For example,
                                        // a length of 100, gaps of 10 and a grid of 10 give
                                        // floor(80 / 10 + 1) = 9. When the mean gap equals half
                                        // the length, as for a single edge, only one slot is
                                        // assumed.
                                        double availableSpace = avgBorderDistance != requestedWidth * 0.5 ? System.Math.Floor((requestedWidth - minWithBorderDistance - maxWithBorderDistance) / gridSupport.GetGridSize() + 1.0) : 1.0;
                                        ((GridSpacedPortLocator)sideStatus0).SetSpacing(System.Math.Ceiling((double)sideStatus0.EdgeCount() / (double)numPrioCells * availableSpace));
                                        ((GridSpacedPortLocator)sideStatus1).SetSpacing(System.Math.Ceiling((double)sideStatus1.EdgeCount() / (double)numPrioCells * availableSpace));
                                        ((GridSpacedPortLocator)sideStatus2).SetSpacing(System.Math.Ceiling((double)sideStatus2.EdgeCount() / (double)numPrioCells * availableSpace));
                                        if (selfLoopCells != null) {
                                            // With at least one slot per edge, each self-loop cell
                                            // gets its edge count. Otherwise it gets a
                                            // rounded-down share. For example, 2 of 5 edges with 3
                                            // slots gives floor(1.2) = 1.
                                            if (availableSpace >= numPrioCells) {
                                                // base case -< each cell at least gets one port candidate
                                                ((GridSpacedPortLocator)additionalCell0).SetSpacing(System.Math.Max(0, additionalCell0.EdgeCount()));
                                                ((GridSpacedPortLocator)additionalCell1).SetSpacing(System.Math.Max(0, additionalCell1.EdgeCount()));
                                                ((GridSpacedPortLocator)additionalCell2).SetSpacing(System.Math.Max(0, additionalCell2.EdgeCount()));
                                            } else {
                                                ((GridSpacedPortLocator)additionalCell0).SetSpacing(System.Math.Floor((double)additionalCell0.EdgeCount() / (double)numPrioCells * availableSpace));
                                                ((GridSpacedPortLocator)additionalCell1).SetSpacing(System.Math.Floor((double)additionalCell1.EdgeCount() / (double)numPrioCells * availableSpace));
                                                ((GridSpacedPortLocator)additionalCell2).SetSpacing(System.Math.Floor((double)additionalCell2.EdgeCount() / (double)numPrioCells * availableSpace));
                                            }
                                        }
                                    }

                                    // Margins are chained along the side: self-loop cell 0, then
                                    // self-loop cell 1, then cell 0. Each cell starts where the
                                    // previous one's PaddedExtentY value ends, so the order of these
                                    // calls matters.
                                    if (selfLoopCells != null) {
                                        additionalCell0.SetSpacingAndBottomPadding(defaultDistanceIncrement);
                                        additionalCell0.SetOriginY(minWithBorderDistance);
                                        additionalCell1.SetSpacingAndBottomPadding(defaultDistanceIncrement);
                                        additionalCell1.SetOriginY(additionalCell0.PaddedExtentY());
                                        sideStatus0.SetOriginY(additionalCell1.PaddedExtentY());

                                        additionalCell2.SetSpacingAndBottomPadding(defaultDistanceIncrement);
                                        // Self-loop cell 2 starts at the gap at the far end, and
                                        // cell 2 of the side follows where it ends.
                                        additionalCell2.SetOriginY(maxWithBorderDistance);
                                        sideStatus2.SetOriginY(additionalCell2.PaddedExtentY());

                                    } else {
                                        sideStatus0.SetOriginY(minWithBorderDistance);
                                        sideStatus2.SetOriginY(maxWithBorderDistance);
                                    }

                                    // Cell 0 must be placed before cell 1's margin is taken from
                                    // cell 0's PaddedExtentY value.
                                    placeEdges(graph, sideStatus0, node);

                                    // This needs the padded extent of cell 0, so the call to
                                    // placeEdges above must come first.
                                    sideStatus1.SetOriginY(sideStatus0.PaddedExtentY());

                                    placeEdges(graph, sideStatus1, node);

                                    // Cell 2's origin was set from the max gap before cell 0 was
                                    // placed, so its position does not depend on cells 0 or 1.
                                    placeEdges(graph, sideStatus2, node);
                                }
                            }
                            break;
                    }

                    // the second edge of those edges that connect to a node with multiple edges will be rerouted
                    // the source and target of the actually rerouted edge will be changed to the point of the primary edge
                    // this means both edge will be re-routed along the same path
                    IEdgeCursor it = processedEdges.Edges();
                    while (it.Ok) {
                        Edge edge = it.Edge;
                        // Only one of these two lookups can be set for a grouped edge, depending
                        // on whether it was grouped at its source end or its target end.
                        Edge rightEdge = (Edge)sourceToUpper.Get(edge);
                        Edge leftEdge = (Edge)targetToUpper.Get(edge);
                        if (rightEdge != null) {
                            // rerouted with top edge
                            if (edge.Source == rightEdge.Source) {
                                // If the first edge leaves the same node, its source point is
                                // copied. Otherwise the first edge ends at this node, and its
                                // target point is the one at this node.
                                graph.SetSourcePointRel(edge, graph.GetSourcePointRel(rightEdge));
                            } else {
                                graph.SetSourcePointRel(edge, graph.GetTargetPointRel(rightEdge));
                            }
                        }
                        if (leftEdge != null) {
                            // rerouted with bottom edge
                            if (edge.Target == leftEdge.Target) {
                                graph.SetTargetPointRel(edge, graph.GetTargetPointRel(leftEdge));
                            } else {
                                // rerouted with top edge
                                graph.SetTargetPointRel(edge, graph.GetSourcePointRel(leftEdge));
                            }
                        }
                        it.Next();
                    }
                    listCell = listCell.Succ();
                    positionInLayer++;
                }
            }

            // restore old state by deleting all newly created nodes due same layer edges
            // and setting back the edges' source and endpoints
            for (int i = 0; i < yList.Count; i++) {
                // The original same-layer edge is made visible so its points and constraints can
                // be set, and it is hidden again below.
                Node node = (Node)yList[i];
                Edge edge = sameLayerEdges[node.Index - originalNodeCount];
                graph.Unhide(edge);
                IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
                // Out-edges mean the upper case, where both dummy edges run from the dummy node to
                // the edge's end nodes. Their target points are then the ports at those nodes.
                if (node.OutDegree > 0) {
                    Edge outEdge1 = node.FirstOutEdge;
                    Edge outEdge2 = node.LastOutEdge;
                    // SetTemporaryPortConstraint returns fresh edge data. Reassigning edgeData
                    // makes the second comparison test the updated constraints.
                    IEdgeData data1 = layoutDataProvider.GetEdgeData(outEdge1);
                    IEdgeData data2 = layoutDataProvider.GetEdgeData(outEdge2);
                    // check whether to use first or second edge as final connector
                    if (outEdge1.Target == edge.Source) {
                        // preserve orientation for connection to source side
                        if (data1.TargetPortConstraint != edgeData.SourcePortConstraint) {
                            edgeData = itemFactory.SetTemporaryPortConstraint(edge, true, data1.TargetPortConstraint);
                        }
                        // preserve orientation for connection to target side
                        if (data2.TargetPortConstraint != edgeData.TargetPortConstraint) {
                            edgeData = itemFactory.SetTemporaryPortConstraint(edge, false, data2.TargetPortConstraint);
                        }
                        // Point values are relative to the end node. The dummy edge ending at the
                        // source therefore supplies the source point, and the other supplies the
                        // target point.
                        graph.SetSourcePointRel(edge, graph.GetTargetPointRel(outEdge1));
                        graph.SetTargetPointRel(edge, graph.GetTargetPointRel(outEdge2));
                    } else {
                        // preserve orientation for connection to source side
                        if (data2.TargetPortConstraint != edgeData.SourcePortConstraint) {
                            edgeData = itemFactory.SetTemporaryPortConstraint(edge, true, data2.TargetPortConstraint);
                        }
                        // preserve orientation for connection to target side
                        if (data1.TargetPortConstraint != edgeData.TargetPortConstraint) {
                            edgeData = itemFactory.SetTemporaryPortConstraint(edge, false, data1.TargetPortConstraint);
                        }
                        graph.SetSourcePointRel(edge, graph.GetTargetPointRel(outEdge2));
                        graph.SetTargetPointRel(edge, graph.GetTargetPointRel(outEdge1));
                    }
                } else {
                    // Lower case: both dummy edges end at the dummy node, so their source points
                    // are the ports at the real end nodes.
                    Edge inEdge1 = node.FirstInEdge;
                    Edge inEdge2 = node.LastInEdge;
                    IEdgeData data1 = layoutDataProvider.GetEdgeData(inEdge1);
                    IEdgeData data2 = layoutDataProvider.GetEdgeData(inEdge2);
                    // check whether to use first or second edge as final connector
                    if (inEdge1.Source == edge.Source) {
                        // preserve orientation for connection to source side
                        if (data1.SourcePortConstraint != edgeData.SourcePortConstraint) {
                            edgeData = itemFactory.SetTemporaryPortConstraint(edge, true, data1.SourcePortConstraint);
                        }
                        // preserve orientation for connection to target side
                        if (data2.SourcePortConstraint != edgeData.TargetPortConstraint) {
                            edgeData = itemFactory.SetTemporaryPortConstraint(edge, false, data2.SourcePortConstraint);
                        }
                        // inEdge1 starts at the edge's source, so its source point becomes the
                        // source point of the original edge.
                        graph.SetSourcePointRel(edge, graph.GetSourcePointRel(inEdge1));
                        graph.SetTargetPointRel(edge, graph.GetSourcePointRel(inEdge2));
                    } else {
                        // preserve orientation for connection to source side
                        if (data2.SourcePortConstraint != edgeData.SourcePortConstraint) {
                            edgeData = itemFactory.SetTemporaryPortConstraint(edge, true, data2.SourcePortConstraint);
                        }
                        // preserve orientation for connection to target side
                        if (data1.SourcePortConstraint != edgeData.TargetPortConstraint) {
                            edgeData = itemFactory.SetTemporaryPortConstraint(edge, false, data1.SourcePortConstraint);
                        }
                        graph.SetSourcePointRel(edge, graph.GetSourcePointRel(inEdge2));
                        graph.SetTargetPointRel(edge, graph.GetSourcePointRel(inEdge1));
                    }
                }
                graph.Hide(edge);
            }
            // Nodes are removed only after every original edge has been rebuilt, because the loop
            // above reads the dummy edges attached to them.
            for (int i = 0; i < yList.Count; i++) {
                Node node = (Node)yList[i];
                graph.RemoveNode(node);
            }
        }

        /// <summary>
        /// Copies the first <paramref name="count"/> edges into the cells of <paramref name="list"/>,
        /// taking additional cells from <paramref name="spareCells"/> and moving unused cells there.
        /// </summary>
        private static void fillList(YList list, YList spareCells, Edge[] edges, int count) {
            // Cells already in the list are overwritten in place. When they run out, cells come
            // from spareCells first and only then are new ones added. For example, a list of 5
            // cells filled with 3 edges keeps 3 cells and moves 2 to spareCells.
            ListCell cell = list.FirstCell;
            int index = 0;
            while (index < count) {
                if (cell == null) {
                    if (spareCells.IsEmpty()) {
                        cell = list.AddLast(null);
                    } else {
                        cell = spareCells.FirstCell;
                        spareCells.RemoveCell(cell);
                        list.AddLastCell(cell);
                    }
                }
                cell.Info = edges[index];
                index++;
                cell = cell.Succ();
            }
            // Leftover cells are moved to spareCells, so the list holds exactly count edges.
            while (cell != null) {
                ListCell next = cell.Succ();
                list.RemoveCell(cell);
                spareCells.AddLastCell(cell);
                cell = next;
            }
        }

        /// <summary>
        /// Tests, if this node has at least one edge attached, that has a higher thickness than 0.
        /// </summary>
        private static bool shouldBeNaturalPortGapDisabled(Node node, ILayoutDataProvider layoutDataProvider) {
            IEdgeCursor cursor = node.GetEdgeCursor();
            while (cursor.Ok) {
                Edge edge = cursor.Edge;
                // Written as a negated test, so a NaN thickness also returns true.
                if (!(layoutDataProvider.GetEdgeData(edge).Thickness <= 0)) {
                    return true;
                }
                cursor.Next();
            }
            return false;
        }

        /// <summary>
        /// Adds the Thickness of every edge in the list, with 0 for an empty list.
        /// </summary>
        private static double sumThickness(EdgeList edgeList, ILayoutDataProvider layoutDataProvider) {
            double sum = 0d;
            IEdgeCursor cursor = edgeList.Edges();
            while (cursor.Ok) {
                IEdgeData edgeData = layoutDataProvider.GetEdgeData(cursor.Edge);
                sum += edgeData.Thickness;
                cursor.Next();
            }
            return sum;
        }

        /// <summary>
        /// Uses the origin when there is no descriptor or the descriptor has no grid reference.
        /// Otherwise the reference is adapted to layoutOrientation and mirrorMask.
        /// </summary>
        private YPoint gridReferencePoint(NodeLayoutDescriptor nodeLayoutDescriptor) {
            return nodeLayoutDescriptor != null && nodeLayoutDescriptor.GridReference != null ? 
                    nodeLayoutDescriptor.GetGridReferenceForLayoutOrientation(layoutOrientation, mirrorMask) 
                    : YPoint.Origin;
        }

        /// <summary>
        /// Returns 0 when there is no descriptor. The grid paths in this class test for the values
        /// 1 and 2.
        /// </summary>
        private static sbyte getPortAssignmentPolicy(NodeLayoutDescriptor nodeLayoutDescriptor) {
            return nodeLayoutDescriptor != null ? (sbyte)nodeLayoutDescriptor.PortAssignment : (sbyte)0;
        }

        /// <summary>
        /// Returns the distance from the start of the side to the first usable port position under
        /// grid snapping. With the default grid assignment the logical gap comes back unchanged.
        /// </summary>
        private double computeMinNPGDistance(LayoutGraph graph, Node node, double logicalPortBorderGap, double sideLength, int sideIndex, int portCandidateCount, NodeLayoutDescriptor nodeLayoutDescriptor) {
            if (gridSupport.GetPortAssignment(node, graph) == PortAssignmentMode.Default) {
                return logicalPortBorderGap;
            }
            // Sides 0 and 2 run along X and the others along Y.
            bool horizontal = sideIndex == 0 || sideIndex == 2;
            YPoint reference = gridReferencePoint(nodeLayoutDescriptor);
            double referenceOffset = horizontal ? reference.X : reference.Y;
            double halfLength = sideLength * 0.5;
            INodeLayout layout = graph.GetNodeLayout(node);
            double nodeStart = horizontal ? layout.X : layout.Y;
            // Snaps the point halfway along the side, shifted by the grid reference, up to the
            // grid. The side's start is then rebuilt from that point.
            double sideStart = gridSupport.SnapUp(nodeStart + halfLength + referenceOffset) - halfLength - referenceOffset;
            double sideEnd = sideStart + sideLength;
            double sideCenter = (sideEnd + sideStart) * 0.5;
            double gridSize = gridSupport.GetGridSize();
            // Policy 1 snaps only the first port. When the side is shorter than one grid cell, the
            // shifted centre is used if it lies strictly inside the gapped range, and half the
            // length is used if not.
            if (getPortAssignmentPolicy(nodeLayoutDescriptor) == 1) {
                if (sideLength < gridSize) {
                    if (!(sideStart + logicalPortBorderGap >= sideCenter + referenceOffset) && sideEnd - logicalPortBorderGap > sideCenter + referenceOffset) {
                        return sideCenter + referenceOffset - sideStart;
                    }
                    return halfLength;
                }
                return gridSupport.SnapUp(sideStart + logicalPortBorderGap) - sideStart;
            }
            // If there is less than 0.1 of room per candidate between the gaps, grid snapping is
            // skipped and the logical gap is returned.
            if ((sideEnd - logicalPortBorderGap - (sideStart + logicalPortBorderGap)) / portCandidateCount < 0.1) {
                return logicalPortBorderGap;
            }
            double spacing = gridSize;
            double firstPosition = System.Math.Ceiling((sideStart + logicalPortBorderGap) / spacing) * spacing;
            double lastPosition = System.Math.Floor((sideEnd - logicalPortBorderGap) / spacing) * spacing;
            // Halves the spacing until enough grid positions fit. For example, with a start of 0,
            // a length of 100, a gap of 10, a grid of 40 and 4 candidates: 40 and 80 give 2 slots,
            // so the spacing becomes 20, giving 20 to 80 and 4 slots. The result is then 20.
            while ((lastPosition - firstPosition) / spacing + 1.0 < portCandidateCount) {
                spacing *= 0.5;
                firstPosition = System.Math.Ceiling((sideStart + logicalPortBorderGap) / spacing) * spacing;
                lastPosition = System.Math.Floor((sideEnd - logicalPortBorderGap) / spacing) * spacing;
            }
            return firstPosition - sideStart;
        }

        /// <summary>
        /// Mirror of computeMinNPGDistance: returns the distance from the last usable position to
        /// the end of the side.
        /// </summary>
        private double computeMaxNPGDistance(LayoutGraph graph, Node node, double logicalPortBorderGap, double sideLength, int sideIndex, int portCandidateCount, NodeLayoutDescriptor nodeLayoutDescriptor) {
            if (gridSupport.GetPortAssignment(node, graph) == PortAssignmentMode.Default) {
                return logicalPortBorderGap;
            }
            bool horizontal = sideIndex == 0 || sideIndex == 2;
            YPoint reference = gridReferencePoint(nodeLayoutDescriptor);
            double referenceOffset = horizontal ? reference.X : reference.Y;
            double halfLength = sideLength * 0.5;
            INodeLayout layout = graph.GetNodeLayout(node);
            double nodeStart = horizontal ? layout.X : layout.Y;
            double sideStart = gridSupport.SnapUp(nodeStart + halfLength + referenceOffset) - halfLength - referenceOffset;
            double sideEnd = sideStart + sideLength;
            double sideCenter = (sideEnd + sideStart) * 0.5;
            double gridSize = gridSupport.GetGridSize();
            if (getPortAssignmentPolicy(nodeLayoutDescriptor) == 1) {
                if (sideLength < gridSize) {
                    if (!(sideStart + logicalPortBorderGap >= sideCenter + referenceOffset) && sideEnd - logicalPortBorderGap > sideCenter + referenceOffset) {
                        return sideCenter + referenceOffset - sideStart;
                    }
                    return sideLength * 0.5;
                }
                // Policy 1 snaps the last port down to the grid and measures from the end of the
                // side.
                return sideEnd - gridSupport.SnapDown(sideEnd - logicalPortBorderGap);
            }
            if ((sideEnd - logicalPortBorderGap - (sideStart + logicalPortBorderGap)) / portCandidateCount < 0.1) {
                return logicalPortBorderGap;
            }
            double spacing = gridSize;
            double firstPosition = System.Math.Ceiling((sideStart + logicalPortBorderGap) / spacing) * spacing;
            double lastPosition = System.Math.Floor((sideEnd - logicalPortBorderGap) / spacing) * spacing;
            while ((lastPosition - firstPosition) / spacing + 1.0 < portCandidateCount) {
                spacing *= 0.5;
                firstPosition = System.Math.Ceiling((sideStart + logicalPortBorderGap) / spacing) * spacing;
                lastPosition = System.Math.Floor((sideEnd - logicalPortBorderGap) / spacing) * spacing;
            }
            // Uses the same halving search as the min variant, but returns the gap left after the
            // last position.
            return sideEnd - lastPosition;
        }

        /// <summary>
        /// Determines the gap between the border of a node side and the first and last port on that side.
        /// For at most one edge, half the side length is returned.
        /// </summary>
        protected virtual double GetPortBorderGap(LayoutGraph graph, ILayoutDataProvider layoutDataProvider, Node node, int sideIndex, double sideLength, int edgeCount) {
            // Zero or one edge sits in the middle of the side.
            if (edgeCount <= 1) {
                return sideLength * 0.5;
            }
            double portBorderGapRatio = GetPortBorderGapRatio(graph, layoutDataProvider, node, sideIndex, sideLength, edgeCount);
            // An infinite ratio puts every port at the middle.
            if (portBorderGapRatio == double.PositiveInfinity) {
                return sideLength * 0.5;
            }
            // Treats the two end gaps as ratio × spacing, so the side holds (n − 1 + 2 × ratio)
            // spacings. For example, with a length of 100, 3 edges and a ratio of 0.5, the gap is
            // 0.5 × 100 / 3 ≈ 16.7 and the spacing is ≈ 33.3.
            return portBorderGapRatio * (sideLength / (edgeCount - 1 + 2.0 * portBorderGapRatio));
        }

        /// <summary>
        /// Determines the distance between two neighboured port candidates in direction of the side the two candidates belong to.
        /// </summary>
        protected virtual double GetPortDistanceDelta(LayoutGraph graph, ILayoutDataProvider layoutDataProvider, Node node, int sideIndex, double sideLength, int edgeCount, double portBorderGap) {
            // One edge or none needs no spacing.
            if (edgeCount <= 1) {
                return 0.0;
            }
            if (gridSupport.IsEnabled()) {
                NodeLayoutDescriptor nodeLayoutDescriptor = layoutDataProvider.GetNodeData(node).NodeLayoutDescriptor;
                double gridSize = gridSupport.GetGridSize();
                sbyte portAssignment = getPortAssignmentPolicy(nodeLayoutDescriptor);
                // Policy 2 measures the real node bounds, not sideLength, and searches for a grid
                // spacing fine enough for all edges.
                if (portAssignment == 2) {
                    bool horizontal = sideIndex == 0 || sideIndex == 2;
                    INodeLayout layout = graph.GetNodeLayout(node);
                    double sideStart = horizontal ? layout.X : layout.Y;
                    double sideEnd = horizontal ? sideStart + layout.Width : sideStart + layout.Height;
                    // If there is too little room to snap, the ports are spread evenly between the
                    // gaps.
                    if ((sideEnd - portBorderGap - (sideStart + portBorderGap)) / edgeCount < 0.1) {
                        return (sideEnd - portBorderGap - (sideStart + portBorderGap)) / (edgeCount - 1);
                    }
                    double spacing = gridSize;
                    double firstPosition = System.Math.Ceiling((sideStart + portBorderGap) / spacing) * spacing;
                    double lastPosition = System.Math.Floor((sideEnd - portBorderGap) / spacing) * spacing;
                    while ((lastPosition - firstPosition) / spacing + 1.0 < edgeCount) {
                        spacing *= 0.5;
                        firstPosition = System.Math.Ceiling((sideStart + portBorderGap) / spacing) * spacing;
                        lastPosition = System.Math.Floor((sideEnd - portBorderGap) / spacing) * spacing;
                    }
                    double slotCount = (lastPosition - firstPosition) / spacing + 1.0;
                    // Uses a whole number of slots per step. For example, with a spacing of 10, 9
                    // slots and 3 edges the result is 10 × floor(8 / 2) = 40.
                    return spacing * System.Math.Floor((slotCount - 1.0) / (edgeCount - 1));
                }
                if (portAssignment == 1) {
                    // Policy 1 counts grid slots in the gapped length and never returns less than
                    // one grid size.
                    double slotCount = (sideLength - 2.0 * portBorderGap) / gridSize + 1.0;
                    return System.Math.Max(gridSize, gridSize * System.Math.Floor((slotCount - 1.0) / (edgeCount - 1)));
                }
            }
            // Without grid rules the gapped length is split evenly. For example, a length of 100,
            // a gap of 10 and 5 edges give 80 / 4 = 20.
            return (sideLength - 2.0 * portBorderGap) / (edgeCount - 1);
        }

        /// <summary>
        /// Determines the port border gap ratio of a given node side. The actual border gap will than be computed with the help of <see cref="GetPortBorderGap(LayoutGraph, ILayoutDataProvider, Node, int, double, int)"/>.
        /// 
        /// Returns the ratio of the node's <see cref="NodeLayoutDescriptor"/> for the given side or, if there is none, the <see cref="DefaultPortBorderGapRatio"/>.
        /// </summary>
        protected virtual double GetPortBorderGapRatio(LayoutGraph graph, ILayoutDataProvider layoutDataProvider, Node node, int sideIndex, double sideLength, int edgeCount) {
            // Both the descriptor ratio and the default can be positive infinity, and
            // GetPortBorderGap checks for that.
            NodeLayoutDescriptor nodeLayoutDescriptor = layoutDataProvider.GetNodeData(node).NodeLayoutDescriptor;
            return nodeLayoutDescriptor == null ? defaultPortBorderGapRatio : nodeLayoutDescriptor.GetPortBorderGapRatio(sideIndex);
        }

        /// <summary>
        /// Gives each edge in the cell the next slot position from the cell. The point becomes the
        /// source point when the node is the edge's source, and the target point otherwise.
        /// </summary>
        private static void placeEdges(LayoutGraph graph, IGraphNetwork network, Node node) {
            if (network.EdgeCount() > 0) {
                for (var listCell = network.Edges().FirstCell; listCell != null; listCell = listCell.Succ()) {
                    Edge edge = (Edge)listCell.Info;
                    double weight = network.NextSlotY();
                    double offset = 0.0;
                    if (edge.Source == node) {
                        graph.SetSourcePointRel(edge, network.PointAt(weight, offset));
                    } else {
                        graph.SetTargetPointRel(edge, network.PointAt(weight, offset));
                    }
                }
            }
        }

        /// <summary>
        /// Maps the values 1, 2, 4 and 8 to the indices 0, 2, 1 and 3. Any other value, including
        /// combinations, returns defaultIndex.
        /// </summary>
        internal static int MapSideToIndex(sbyte side, int defaultIndex) {
            switch (side) {
                case 1:
                    return 0;
                case 2:
                    return 2;
                case 4:
                    return 1;
                case 8:
                    return 3;
                default:
                    return defaultIndex;
            }
        }

        /// <summary>
        /// A null constraint returns defaultIndex. Otherwise the constraint's Side goes through
        /// MapSideToIndex.
        /// </summary>
        internal static int GetSideIndex(PortConstraint portConstraint, int defaultIndex) {
            return portConstraint == null ? defaultIndex : MapSideToIndex((sbyte)portConstraint.Side, defaultIndex);
        }

        /// <summary>
        /// Moves the edges without an assigned position into the range of positioned edges
        /// that share their direction, using the specified comparer.
        /// </summary>
        private void sortUnplacedEdges(YList edges, IComparer<object> comparer, sbyte[] directions, int[] positions) {
            // Works on groups of edges with direction -1, 0 and 1 in list order. In each group
            // only a leading run of unplaced edges is merged into the placed edges that follow it.
            if (edges.Count > 1) {
                var rangeEnd = edges.FirstCell;
                for (sbyte sortDirectionCurrent = -1; sortDirectionCurrent <= 1; sortDirectionCurrent++) {
                    var listCell = rangeEnd;
                    for (; listCell != null; listCell = listCell.Succ()) {
                        if (directions[((Edge)listCell.Info).Index] >= sortDirectionCurrent) {
                            break;
                        }
                    }
                    // No edge remains with this direction or a higher one, so nothing more can be
                    // merged.
                    if (listCell == null) {
                        return;
                    }
                    // Jumps the loop to the direction actually found, so directions with no edges
                    // are skipped.
                    sortDirectionCurrent = directions[((Edge)listCell.Info).Index];
                    // If the group starts with a placed edge, there is no leading unplaced run in
                    // it, and the loop moves to the next direction.
                    if (positions[((Edge)listCell.Info).Index] > 0) {
                        rangeEnd = listCell;
                    } else {
                        var unplaced = listCell;
                        int unplacedCount = 1;
                        var rangeStart = unplaced.Succ();
                        for (; rangeStart != null; rangeStart = rangeStart.Succ()) {
                            if (directions[((Edge)rangeStart.Info).Index] != sortDirectionCurrent || positions[((Edge)rangeStart.Info).Index] != 0) {
                                break;
                            }
                            unplacedCount++;
                        }
                        // An unplaced run at the end of the list has no placed edges to compare
                        // with, so the method stops.
                        if (rangeStart == null) {
                            return;
                        }
                        // If the run is followed by another direction group, there is nothing to
                        // merge against, and the run stays where it is.
                        if (directions[((Edge)rangeStart.Info).Index] != sortDirectionCurrent) {
                            rangeEnd = rangeStart;
                        } else {
                            rangeEnd = rangeStart.Succ();
                            while (rangeEnd != null && directions[((Edge)rangeEnd.Info).Index] == sortDirectionCurrent && positions[((Edge)rangeEnd.Info).Index] > 0) {
                                rangeEnd = rangeEnd.Succ();
                            }
                            // Each unplaced edge, in list order, is placed against the placed
                            // range. The search for the next one starts at the cell where the
                            // previous one was put, so their order among themselves is kept.
                            while (unplacedCount > 0) {
                                int balance = 0;
                                var bestCell = rangeStart;
                                int minBalance = 0;
                                var edge = (Edge)unplaced.Info;
                                // The balance goes down for each placed edge that compares before
                                // the unplaced edge and up for each that compares after. The point
                                // with the lowest balance is chosen. For example, the results <,
                                // <, > give −1, −2, −1, so the edge goes after the second placed
                                // edge.
                                for (var current = rangeStart; current != rangeEnd; current = current.Succ()) {
                                    int result = comparer.Compare((Edge)current.Info, edge);
                                    if (result < 0) {
                                        balance--;
                                        if (balance < minBalance) {
                                            minBalance = balance;
                                            bestCell = current.Succ();
                                        }
                                    } else if (result > 0) {
                                        balance++;
                                    }
                                }
                                var moved = unplaced;
                                unplaced = unplaced.Succ();
                                // If the chosen cell already follows the edge, the edge stays
                                // where it is.
                                if (bestCell != unplaced) {
                                    edges.RemoveCell(moved);
                                    if (bestCell == null) {
                                        edges.AddLastCell(moved);
                                    } else {
                                        edges.InsertCellBefore(moved, bestCell);
                                    }
                                }
                                rangeStart = bestCell;
                                unplacedCount--;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the leading edges whose direction is -2, places each among the other edges with
        /// the balance rule, and then gives it a temporary side constraint and a direction taken
        /// from its new neighbours.
        /// </summary>
        private void assignPreferredSides(IItemFactory itemFactory, YList edges, IComparer<object> comparer, sbyte[] directions, int[] positions, bool source, ILayoutDataProvider layoutDataProvider) {
            if (edges.Count > 1) {
                var cell = edges.FirstCell;
                int preferredConstraintsAtBeginning = 0;
                while (cell != null) {
                    if (directions[((Edge)cell.Info).Index] != -2) {
                        break;
                    }
                    preferredConstraintsAtBeginning++;
                    cell = cell.Succ();
                }
                // Nothing is done when there is no leading -2 edge, or when every edge has -2 and
                // there is nothing to compare with.
                if (preferredConstraintsAtBeginning == 0) {
                    return;
                }
                if (preferredConstraintsAtBeginning == edges.Count) {
                    return;
                }
                var rangeStart = cell;
                var current = edges.FirstCell;
                while (preferredConstraintsAtBeginning > 0) {
                    int balance = 0;
                    var bestCell = rangeStart;
                    int minBalance = 0;
                    var edge = (Edge)current.Info;
                    sbyte previousDirection = -1;
                    for (var candidate = rangeStart; candidate != null; candidate = candidate.Succ()) {
                        var candidateEdge = (Edge)candidate.Info;
                        sbyte candidateDirection = directions[candidateEdge.Index];
                        int result = comparer.Compare(candidateEdge, edge);
                        if (result < 0) {
                            balance--;
                            if (balance < minBalance) {
                                minBalance = balance;
                                bestCell = candidate.Succ();
                            }
                        } else if (result > 0) {
                            balance++;
                        } else if (minBalance == balance && previousDirection <= 0 && candidateDirection >= 0) {
                            // On a tie at the best balance, the edge moves to a boundary where the
                            // direction goes from west or centre to centre or east, so it lands at
                            // the edge of a side group.
                            bestCell = candidate;
                        }
                        previousDirection = candidateDirection;
                    }
                    var moved = current;
                    current = current.Succ();
                    // Stays 0, meaning the centre, unless a neighbour at the insertion point lies
                    // on a side. An east neighbour before the edge gives east. A west neighbour
                    // after it gives west, and that overrides east.
                    sbyte sortDirection = 0;
                    if (bestCell != current) {
                        edges.RemoveCell(moved);
                        if (bestCell == null) {
                            // Read after the edge is removed, so it is the direction of the edge
                            // that will come right before it.
                            sbyte lastDirection = directions[((Edge)edges.LastCell.Info).Index];
                            if (lastDirection > 0) {
                                sortDirection = lastDirection;
                            }
                            edges.AddLastCell(moved);
                        } else {
                            sbyte beforeDirection = bestCell.Pred() != null ? directions[((Edge)bestCell.Pred().Info).Index] : (sbyte)(-1);
                            sbyte afterDirection = directions[((Edge)bestCell.Info).Index];
                            edges.InsertCellBefore(moved, bestCell);
                            if (beforeDirection > 0) {
                                sortDirection = beforeDirection;
                            }
                            if (afterDirection < 0) {
                                sortDirection = afterDirection;
                            }
                        }
                    } else {
                        // The edge was not moved, so only the edge after it, at bestCell, can pull
                        // it to the west.
                        sbyte bestDirection = directions[((Edge)bestCell.Info).Index];
                        if (bestDirection < 0) {
                            sortDirection = bestDirection;
                        }
                    }
                    bool strong = isStrongAtAnySide(edge, layoutDataProvider, source);
                    // Direction 0 gives South for a source end and North for a target end.
                    // Negative gives West and positive gives East. The constraint is strong only
                    // if the edge already had a strong any-side constraint.
                    itemFactory.SetTemporaryPortConstraint(edge, source, (sortDirection == 0) ? PortConstraint.Create(source ? PortSide.South : PortSide.North, strong) : PortConstraint.Create((sortDirection < 0) ? PortSide.West : PortSide.East, strong));
                    // Writes the chosen direction back so later comparisons and the placement loop
                    // see the edge's new side.
                    directions[edge.Index] = sortDirection;
                    rangeStart = bestCell;
                    preferredConstraintsAtBeginning--;
                }
            }
        }

        /// <summary>
        /// Returns false when there is no provider or no edge data. Otherwise checks the constraint
        /// at the requested end.
        /// </summary>
        private static bool isStrongAtAnySide(Edge edge, ILayoutDataProvider layoutDataProvider, bool source) {
            if (layoutDataProvider != null && layoutDataProvider.GetEdgeData(edge) != null) {
                IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
                PortConstraint portConstraint = source ? edgeData.SourcePortConstraint : edgeData.TargetPortConstraint;
                return portConstraint != null && portConstraint.Strong && portConstraint.AtAnySide;
            }
            return false;
        }
    }
}

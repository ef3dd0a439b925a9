/*
 * Adds a fixed penalty to path-search steps that bend near nodes listed in a cell's data under
 * NodesInNodeToEdgeDistanceKey. InitializeCurrentPathRequest reads the penalty from the current
 * edge's penalty settings and stores the combined target cell bounds. CalculateAllCosts does
 * nothing when the penalty is not positive or the cell lists no nodes. Otherwise it caches the
 * node list and lets the base loop call CalculateCosts once per enter interval. CalculateCosts
 * picks the penalty by routing type, using the geometry helpers below, and CleanUp drops the
 * cached references.
 */
using System.Collections.Generic;

using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Router.Polyline;

internal class BendsInNodeToEdgeDistanceExtension : PathSearchExtension
{
	double bendsInNodeToEdgeDistancePenalty;
	bool punishBendsInNodeToEdgeDistance;
	IList<object> potentialNodesInDistance;
	/// <summary>
	/// Bounds of the context's combined target cell, set per path request and tested against node
	/// boxes in IsWrapped.
	/// </summary>
	YRectangle combinedSourceTargetNodeBox;

	/// <inheritdoc/>
	protected internal override void CleanUp()
	{
		base.CleanUp();
		// Releases the node list cached by the last CalculateAllCosts call and the box from the
		// last path request.
		potentialNodesInDistance = null;
		combinedSourceTargetNodeBox = null;
	}

	/// <inheritdoc/>
	protected internal override void InitializeCurrentPathRequest(PathSearchContext context)
	{
		base.InitializeCurrentPathRequest(context);
		bendsInNodeToEdgeDistancePenalty =
			context.CurrentEdgeLayoutDescriptor.PenaltySettings.BendsInNodeToEdgeDistancePenalty;
		// A penalty of zero or below disables the extension for this request; for example, 0.0
		// makes CalculateAllCosts return at once.
		punishBendsInNodeToEdgeDistance = bendsInNodeToEdgeDistancePenalty > 0.0d;
		combinedSourceTargetNodeBox = context.CombinedTargetCell.Bounds;
	}

	internal override void CalculateAllCosts(CellEntrance currentEntrance, PartitionCell enteredCell,
										 OrthogonalInterval[] enterIntervals, EdgeCellInfo[] edgeCellInfos,
										 double[] costs, double[] maxAllowedCosts)
	{
		// When disabled, zero is reported for visualization and the base loop is skipped, so
		// CalculateCosts is not called and the costs array is not written.
		if (!punishBendsInNodeToEdgeDistance)
		{
			AddCostToAllVisualizationData("punish bends in node to edge distance", 0.0, false);
			return;
		}

		// Kept in a field because CalculateCosts, reached through the base loop, iterates it; note
		// that it comes from the entrance's own cell, not from enteredCell.
		potentialNodesInDistance = GetPotentialNodesInDistance(currentEntrance.Cell);

		if (CollectionExtensions.IsEmptyCollection<object>(potentialNodesInDistance))
		{
			AddCostToAllVisualizationData("punish bends in node to edge distance", 0.0, false);
			return;
		}
		base.CalculateAllCosts(currentEntrance, enteredCell, enterIntervals, edgeCellInfos, costs, maxAllowedCosts);
	}

	/// <inheritdoc/>
	protected override double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell,
											 OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts)
	{
		RoutingType type = edgeCellInfo.Type;
		double currentPenalty = 0;
		// Ending or going straight costs nothing and a U-turn always pays the full penalty; only
		// the bending types look at the listed nodes.
		if (type == RoutingType.End || type == RoutingType.Straight)
		{
			currentPenalty = 0.0;
		}
		else
		{
			if (type == RoutingType.UTurn)
			{
				currentPenalty = bendsInNodeToEdgeDistancePenalty;
			}
			else
			{
				if (type == RoutingType.StraightBending)
				{
					// One matching node is enough, so the loop breaks: it matches when it encloses
					// the target box or the entrance does not lie in front of its near side.
					foreach (Node node in potentialNodesInDistance)
					{
						if (IsWrapped(node) || !UsesPortOnNodeSide(currentEntrance.EnterInterval,
																   currentEntrance.EnterDirection, node))
						{
							currentPenalty = bendsInNodeToEdgeDistancePenalty;
							break;
						}
					}
				}
				else
				{
					// For the remaining bending types, a node the entrance does not face is
					// excused when IgnoreNodeSideDistance holds, while an enclosing node still
					// triggers the penalty.
					foreach (Node node in potentialNodesInDistance)
					{
						if (IsWrapped(node) || (!UsesPortOnNodeSide(currentEntrance.EnterInterval,
																	currentEntrance.EnterDirection, node) &&
												!IgnoreNodeSideDistance(edgeCellInfo, node)))
						{
							currentPenalty = bendsInNodeToEdgeDistancePenalty;
							break;
						}
					}
				}
			}
		}
		AddCostToVisualizationData("punish bends in node to edge distance", currentPenalty, false);
		return currentPenalty;
	}

	/// <summary>
	/// Example: a node at X=100, Y=50, 40x20 and direction Right give a side spanning y 50..70 at x
	/// 100, and an interval at x 90 spanning y 55..60 passes both tests.
	/// </summary>
	bool UsesPortOnNodeSide(OrthogonalInterval orthogonalInterval, Direction direction, Node node)
	{
		OrthogonalInterval portAreaInterval = GetDistancedNodeSideInterval(node, direction, true);
		return IncludesLocationWithScore(portAreaInterval, orthogonalInterval, direction)
			   && orthogonalInterval.CoveredBy(portAreaInterval);
	}

	/// <summary>
	/// Compares only locations, with a 1e-6 tolerance: for Right and Down the first must lie at or
	/// beyond the second, for Left and Up at or before it. For example, Right with 100 and 90 gives
	/// true, and with 80 and 90 gives false.
	/// </summary>
	bool IncludesLocationWithScore(OrthogonalInterval largerInterval, OrthogonalInterval smallerInterval,
								   Direction direction)
	{
		if (direction == Direction.Right || direction == Direction.Down)
		{
			return (largerInterval.Location > smallerInterval.Location - 1e-6);
		}
		return (largerInterval.Location < smallerInterval.Location + 1e-6);
	}

	// to cause an edge to route on side of an ignore node, we require only exactly one edge to touch the side of a halo node but not the actual node.
	// this is the case if the edge enters one cell with a direction and exits the node with the opposite direction.
	// in this case we return true, otherwise false

	// Node halo
	// |---------------------------------------------------------------|
	// | Node for which the method is checked
	// |   |------------------|
	// |   |                  |
	// |   |                  |
	// |---|------------------|------------------------------------|
	//     |------------------| EnterIntervall of Edge
	// Width of Edge
	//|---|
	//  Edge
	bool IgnoreNodeSideDistance(EdgeCellInfo edgeCellInfo, Node node)
	{
		Direction enterDirection = edgeCellInfo.EnterDirection;
		OrthogonalInterval haloSideInterval =
			GetDistancedNodeSideInterval(node, enterDirection, false);
		// An entry interval at or past the node's far side in the enter direction means the edge
		// is already beyond the node, so it is not excused.
		if (IncludesLocationWithScore(edgeCellInfo.EnterInterval, haloSideInterval,
									  enterDirection))
		{
			return false;
		}

		// Otherwise an entry interval that intersects the far side within 1e-6 is excused.
		if (edgeCellInfo.EnterInterval.Intersects(haloSideInterval, 1e-6))
		{
			return true;
		}
		// Failing both tests, the exit interval decides by the same far-side test in the exit
		// direction.
		Direction exitDirection = edgeCellInfo.ExitDirection;
		OrthogonalInterval exitHaloSideInterval = GetDistancedNodeSideInterval(node, exitDirection, false);
		return IncludesLocationWithScore(edgeCellInfo.ExitInterval, exitHaloSideInterval, exitDirection);
	}

	/// <summary>
	/// Builds one node side as an interval, vertical for Right and Left and horizontal otherwise.
	/// With withoutDistance true it takes the side met first when moving in that direction (X for
	/// Right), and with false the opposite side (X + Width).
	/// </summary>
	OrthogonalInterval GetDistancedNodeSideInterval(Node node, Direction direction, bool withoutDistance)
	{
		INodeLayout nodeLayout = Configuration.Graph.GetNodeLayout(node);
		if (direction.Equals(Direction.Right))
		{
			return new OrthogonalInterval(nodeLayout.Y, nodeLayout.Y + nodeLayout.Height,
										  nodeLayout.X + (withoutDistance ? 0 : nodeLayout.Width), true);
		}
		else if (direction.Equals(Direction.Left))
		{
			return new OrthogonalInterval(nodeLayout.Y, nodeLayout.Y + nodeLayout.Height,
										  nodeLayout.X + (withoutDistance ? nodeLayout.Width : 0), true);
		}
		else if (direction.Equals(Direction.Down))
		{
			return new OrthogonalInterval(nodeLayout.X, nodeLayout.X + nodeLayout.Width,
										  nodeLayout.Y + (withoutDistance ? 0 : nodeLayout.Height), false);
		}
		else
		{
			return new OrthogonalInterval(nodeLayout.X, nodeLayout.X + nodeLayout.Width,
										  nodeLayout.Y + (withoutDistance ? nodeLayout.Height : 0), false);
		}
	}

	bool IsWrapped(Node node)
	{
		return RectangleContains(combinedSourceTargetNodeBox, node);
	}

	bool RectangleContains(YRectangle boundingBox, Node node)
	{
		YRectangle nodeInformation = Configuration.Graph.GetBoundingBox(node);
		// For example, box (0,0,10,10) grows to (-1e-6,-1e-6,10+2e-6,10+2e-6), so a target box
		// equal to the node's bounds still counts as wrapped.
		var largerRectangle = new YRectangle(nodeInformation.X - 1e-6,
											 nodeInformation.Y - 1e-6,
											 nodeInformation.Width + 2e-6,
											 nodeInformation.Height + 2e-6);
		return largerRectangle.Contains(boundingBox);
	}

	static IList<object> GetPotentialNodesInDistance(PartitionCell currentCell)
	{
		// The cast throws if the cell's stored data is not an IList<object>.
		return (IList<object>)currentCell.GetData(PartitionCellKeys.NodesInNodeToEdgeDistanceKey);
	}
}

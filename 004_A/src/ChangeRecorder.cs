/*
 * Records graph changes and commands under one lock and later writes them into an
 * OrganicLayoutState. The Set methods and RemoveNode only store values in maps or lists keyed by
 * node or edge; a later value for the same key replaces the earlier one. SetCommand queues
 * IExecutable objects in order. SetLayer runs the queued commands and then rebuilds the state.
 * RemoveLayer copies each stored value into the data object that a subclass returns from
 * CreateLayerEdge (for nodes) or CreateLayerNode (for edges), then empties the maps.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

internal abstract class ChangeRecorder : object, IGraphBuilder
{
	/// <summary>
	/// Also acts as the lock for every member, so all recorded maps are read and written under one
	/// monitor.
	/// </summary>
	private readonly ObjectArrayList commands;

	/// <summary>
	/// Written as the edge's preferred length by RemoveLayer.
	/// </summary>
	private readonly HashMap edgeWeights;

	/// <summary>
	/// Width values go to SetWeight and height values to SetEnergy on the node data. Both mark
	/// sizes as changed.
	/// </summary>
	private readonly HashMap nodeWidths;

	private readonly HashMap nodeHeights;

	private readonly HashMap nodeXs;

	private readonly HashMap nodeYs;

	/// <summary>
	/// Rank values go to SetMass and depth values to SetRadius on the node data.
	/// </summary>
	private readonly HashMap nodeRanks;

	private readonly HashMap nodeDepths;

	/// <summary>
	/// A list rather than a map, so a node removed twice appears twice.
	/// </summary>
	private readonly ObjectArrayList removedNodes;

	private readonly HashMap nodeTargets;

	/// <summary>
	/// Holds Point2D pairs from SetNodeBounds. They are applied after nodeXs and before nodeYs, so
	/// a pair overrides a separate X for the same node, while a separate Y overrides the pair's Y.
	/// </summary>
	private readonly HashMap nodePositions;

	protected OrganicLayouter Context;

	/// <summary>
	/// Called with an edge to get its EdgeData; a null result makes RemoveLayer skip that entry.
	/// </summary>
	public abstract OrganicLayoutState.EdgeData CreateLayerNode(OrganicLayoutState state, object item);

	/// <summary>
	/// Called with a node to get its NodeData; a null result makes RemoveLayer skip that entry.
	/// </summary>
	public abstract OrganicLayoutState.NodeData CreateLayerEdge(OrganicLayoutState state, object item);

	public virtual void SetCommand(IExecutable command)
	{
		lock (commands)
		{
			commands.Add(command);
		}
	}

	/// <summary>
	/// Returns without rebuilding when no command is queued. Each command is read and the iterator
	/// toggled before Execute runs. Any exception is rethrown as a plain Exception carrying only
	/// the message.
	/// </summary>
	public virtual void SetLayer(OrganicLayoutContext layoutContext)
	{
		lock (commands)
		{
			if (commands.IsEmpty())
			{
				return;
			}
			IToggleable iterator = commands.GetIterator();
			while (iterator.IsEnabled())
			{
				try
				{
					IExecutable command = (IExecutable)iterator.GetValue();
					iterator.Toggle();
					command.Execute();
					continue;
				}
				catch (Exception ex)
				{
					throw new Exception(ex.Message);
				}
			}
		}
		// Rebuild runs after the lock is released.
		layoutContext.GetGraphInternal().Rebuild();
	}

	public virtual void SetEdgeWeight(Edge edge, double value)
	{
		lock (commands)
		{
			if (edge == null)
			{
				throw new ArgumentNullException("edge", "Edge must not be null");
			}
			edgeWeights[edge] = value;
		}
	}

	public virtual void SetNodeWidth(Node node, double value)
	{
		lock (commands)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node", "Node must not be null");
			}
			nodeWidths[node] = value;
		}
	}

	public virtual void SetNodeHeight(Node node, double value)
	{
		lock (commands)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node", "Node must not be null");
			}
			nodeHeights[node] = value;
		}
	}

	public virtual void SetNodeX(Node node, double value)
	{
		lock (commands)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node", "Node must not be null");
			}
			nodeXs[node] = value;
		}
	}

	public virtual void SetNodeY(Node node, double value)
	{
		lock (commands)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node", "Node must not be null");
			}
			nodeYs[node] = value;
		}
	}

	public virtual void SetNodeRank(Node node, double value)
	{
		lock (commands)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node", "Node must not be null");
			}
			nodeRanks[node] = value;
		}
	}

	public virtual void SetNodeDepth(Node node, double value)
	{
		lock (commands)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node", "Node must not be null");
			}
			nodeDepths[node] = value;
		}
	}

	public virtual void RemoveNode(Node node)
	{
		lock (commands)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node", "Node must not be null");
			}
			// Each entry later calls Remove on its node data, after all other recorded values have
			// been applied.
			removedNodes.Add(node);
		}
	}

	public virtual void SetNodeTarget(Node node, ISegmentMetrics target)
	{
		lock (commands)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node", "Node must not be null");
			}
			nodeTargets[node] = target;
		}
	}

	public virtual void SetNodeBounds(Node node, double x, double y)
	{
		lock (commands)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node", "Node must not be null");
			}
			// Only the two coordinates are kept, as a Point2D.
			nodePositions[node] = new Point2D(x, y);
		}
	}

	/// <summary>
	/// Returns true when at least one command is queued; recorded values are not counted.
	/// </summary>
	public virtual bool IsEmpty()
	{
		lock (commands)
		{
			return commands.Count > 0;
		}
	}

	/// <summary>
	/// Returns true when any value map or the removal list holds an entry; queued commands are not
	/// counted.
	/// </summary>
	public virtual bool IsBuilt()
	{
		lock (commands)
		{
			return !nodePositions.IsEmpty() || nodeRanks.Count > 0 || nodeYs.Count > 0 || nodeXs.Count > 0 || nodeHeights.Count > 0 || nodeWidths.Count > 0 || edgeWeights.Count > 0 || removedNodes.Count > 0 || nodeDepths.Count > 0 || nodeTargets.Count > 0;
		}
	}

	/// <summary>
	/// Applies the recorded values in a fixed order: widths, heights, Xs, positions, Ys, ranks,
	/// depths, targets, edge weights, and removals last. Each group is emptied once applied.
	/// </summary>
	public virtual void RemoveLayer(OrganicLayoutContext layoutContext)
	{
		lock (commands)
		{
			OrganicLayoutState state = layoutContext.GetGraphInternal();
			bool sizesChanged = false;
			if (!nodeWidths.IsEmpty())
			{
				IToggleable iterator = CollectionExtensions.AsIterator<object>(nodeWidths.GetEntries());
				while (iterator.IsEnabled())
				{
					IKeyValuePair entry = (IKeyValuePair)iterator.GetValue();
					Node node = (Node)entry.Key();
					OrganicLayoutState.NodeData data = CreateLayerEdge(state, node);
					if (data != null)
					{
						// Each stored value is unboxed through double? and IConvertible before
						// conversion.
						data.SetWeight(LangSupport.ConvertToDouble((IConvertible)(double?)entry.Value()));
					}
				}
				nodeWidths.Clear();
				sizesChanged = true;
			}
			if (!nodeHeights.IsEmpty())
			{
				IToggleable iterator = CollectionExtensions.AsIterator<object>(nodeHeights.GetEntries());
				while (iterator.IsEnabled())
				{
					IKeyValuePair entry = (IKeyValuePair)iterator.GetValue();
					Node node = (Node)entry.Key();
					OrganicLayoutState.NodeData data = CreateLayerEdge(state, node);
					if (data != null)
					{
						data.SetEnergy(LangSupport.ConvertToDouble((IConvertible)(double?)entry.Value()));
					}
				}
				nodeHeights.Clear();
				sizesChanged = true;
			}
			if (!nodeXs.IsEmpty())
			{
				IToggleable iterator = CollectionExtensions.AsIterator<object>(nodeXs.GetEntries());
				while (iterator.IsEnabled())
				{
					IKeyValuePair entry = (IKeyValuePair)iterator.GetValue();
					OrganicLayoutState.NodeData data = CreateLayerEdge(state, (Node)entry.Key());
					if (data != null)
					{
						data.SetX(LangSupport.ConvertToDouble((IConvertible)(double?)entry.Value()));
					}
				}
				nodeXs.Clear();
			}
			if (!nodePositions.IsEmpty())
			{
				IToggleable iterator = CollectionExtensions.AsIterator<object>(nodePositions.GetEntries());
				while (iterator.IsEnabled())
				{
					IKeyValuePair entry = (IKeyValuePair)iterator.GetValue();
					Node node = (Node)entry.Key();
					OrganicLayoutState.NodeData data = CreateLayerEdge(state, node);
					if (data != null)
					{
						Point2D point2D = (Point2D)entry.Value();
						data.SetX(point2D.xCoord);
						data.SetY(point2D.yCoord);
					}
				}
				nodePositions.Clear();
			}
			if (!nodeYs.IsEmpty())
			{
				IToggleable iterator = CollectionExtensions.AsIterator<object>(nodeYs.GetEntries());
				while (iterator.IsEnabled())
				{
					IKeyValuePair entry = (IKeyValuePair)iterator.GetValue();
					OrganicLayoutState.NodeData data = CreateLayerEdge(state, (Node)entry.Key());
					if (data != null)
					{
						data.SetY(LangSupport.ConvertToDouble((IConvertible)(double?)entry.Value()));
					}
				}
				nodeYs.Clear();
			}
			if (!nodeRanks.IsEmpty())
			{
				IToggleable iterator = CollectionExtensions.AsIterator<object>(nodeRanks.GetEntries());
				while (iterator.IsEnabled())
				{
					IKeyValuePair entry = (IKeyValuePair)iterator.GetValue();
					OrganicLayoutState.NodeData data = CreateLayerEdge(state, (Node)entry.Key());
					if (data != null)
					{
						data.SetMass(LangSupport.ConvertToDouble((IConvertible)(double?)entry.Value()));
					}
				}
				nodeRanks.Clear();
			}
			if (!nodeDepths.IsEmpty())
			{
				IToggleable iterator = CollectionExtensions.AsIterator<object>(nodeDepths.GetEntries());
				while (iterator.IsEnabled())
				{
					IKeyValuePair entry = (IKeyValuePair)iterator.GetValue();
					OrganicLayoutState.NodeData data = CreateLayerEdge(state, (Node)entry.Key());
					if (data != null)
					{
						data.SetRadius(LangSupport.ConvertToDouble((IConvertible)(double?)entry.Value()));
					}
				}
				nodeDepths.Clear();
			}
			if (!nodeTargets.IsEmpty())
			{
				IToggleable iterator = CollectionExtensions.AsIterator<object>(nodeTargets.GetEntries());
				while (iterator.IsEnabled())
				{
					IKeyValuePair entry = (IKeyValuePair)iterator.GetValue();
					OrganicLayoutState.NodeData data = CreateLayerEdge(state, (Node)entry.Key());
					if (data != null)
					{
						data.SetTarget((ISegmentMetrics)entry.Value());
					}
				}
				nodeTargets.Clear();
			}
			if (!edgeWeights.IsEmpty())
			{
				IToggleable iterator = CollectionExtensions.AsIterator<object>(edgeWeights.GetEntries());
				while (iterator.IsEnabled())
				{
					IKeyValuePair entry = (IKeyValuePair)iterator.GetValue();
					Edge edge = (Edge)entry.Key();
					OrganicLayoutState.EdgeData data = CreateLayerNode(state, edge);
					if (data != null)
					{
						data.SetPreferredLength(LangSupport.ConvertToDouble((IConvertible)(double?)entry.Value()));
					}
				}
				edgeWeights.Clear();
			}
			if (!removedNodes.IsEmpty())
			{
				IToggleable iterator = removedNodes.GetIterator();
				while (iterator.IsEnabled())
				{
					Node node = (Node)iterator.GetValue();
					OrganicLayoutState.NodeData data = CreateLayerEdge(state, node);
					if (data != null)
					{
						data.Remove();
					}
				}
				removedNodes.Clear();
			}
			// Sizes are refreshed only if widths or heights were applied in this call.
			if (sizesChanged)
			{
				layoutContext.GetGraphInternal().UpdateSizes();
			}
		}
	}

	public ChangeRecorder() : base()
	{
		commands = new ObjectArrayList();
		edgeWeights = new HashMap();
		nodeWidths = new HashMap();
		nodeHeights = new HashMap();
		nodeXs = new HashMap();
		nodeYs = new HashMap();
		nodeRanks = new HashMap();
		nodeDepths = new HashMap();
		removedNodes = new ObjectArrayList();
		nodeTargets = new HashMap();
		nodePositions = new HashMap();
	}
}

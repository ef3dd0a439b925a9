/*
 * Wraps another sequencer: after it orders the node layers, builds one LayerSlot per layer that
 * isn't a source or target group-node layer and fills it with tree nodes for the normal and bend
 * nodes in layer order. When the first layer doesn't hold exactly one normal node, an extra slot 0
 * with a synthetic root node is put in front. Slots is only filled after SequenceNodeLayers and
 * stays until ClearSlots.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

internal class SlotAssigningSequencer : ISequencer
{
	private ISequencer innerSequencer;

	private LayerSlot[] slots;

	public virtual ISequencer InnerSequencer
	{
		get
		{
			return this.innerSequencer;
		}
	}

	public virtual LayerSlot[] Slots
	{
		get
		{
			return this.slots;
		}
	}

	public virtual void ClearSlots()
	{
		this.slots = null;
	}

	public SlotAssigningSequencer(ISequencer innerSequencer)
	{
		this.innerSequencer = innerSequencer;
	}

	public virtual void SequenceNodeLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider ldp, IItemFactory itemFactory)
	{
		this.innerSequencer.SequenceNodeLayers(graph, layers, ldp, itemFactory);
		// An empty layering yields an empty slot array, and CountFirstLayerNormalNodes, which
		// reads layer 0, is not reached.
		if (layers.Size() == 0)
		{
			this.slots = new LayerSlot[0];
			return;
		}
		this.slots = SlotAssigningSequencer.CreateSlots(layers, ldp);
	}

	private static LayerSlot[] CreateSlots(ILayers layers, ILayoutDataProvider ldp)
	{
		int layerCount = SlotAssigningSequencer.CountRegularLayers(layers);
		int rootCount = SlotAssigningSequencer.CountFirstLayerNormalNodes(layers, ldp);
		LayerSlot[] result;
		int slotIndex;
		// With a single root the real layers start at slot 0; otherwise, including zero roots,
		// every real layer shifts up by one behind the synthetic root slot.
		if (rootCount == 1)
		{
			result = new LayerSlot[layerCount];
			slotIndex = 0;
		}
		else
		{
			result = new LayerSlot[layerCount + 1];
			LayerSlot slot = new LayerSlot(0);
			slot.AddBend(new TreeRootNode());
			result[0] = slot;
			slotIndex = 1;
		}
		for (int i = 0; i < layers.Size(); i++)
		{
			ILayer layer = layers.GetLayer(i);
			// This filter matches CountRegularLayers, so the array length equals the number of
			// slots filled here.
			if (layer.Type != LayerType.SourceGroupNodes && layer.Type != LayerType.TargetGroupNodes)
			{
				LayerSlot slot = new LayerSlot(slotIndex);
				result[slotIndex] = slot;
				int position = 0;
				for (ListCell listCell = layer.List.FirstCell; listCell != null; listCell = listCell.Succ())
				{
					Node node = (Node)listCell.Info;
					INodeData nodeData = ldp.GetNodeData(node);
					// Only Normal and Bend nodes receive a tree node and consume a position; any
					// other node type is skipped.
					if (nodeData.Type == NodeDataType.Normal)
					{
						NodeTreeNode nodeTreeNode = new NodeTreeNode(slotIndex, position++, node);
						slot.AddBend(nodeTreeNode);
					}
					else if (nodeData.Type == NodeDataType.Bend)
					{
						EdgeTreeNode edgeTreeNode = new EdgeTreeNode(slotIndex, position++, nodeData.AssociatedEdge);
						slot.AddBend(edgeTreeNode);
					}
				}
				slotIndex++;
			}
		}
		return result;
	}

	private static int CountRegularLayers(ILayers layers)
	{
		int count = 0;
		for (int i = 0; i < layers.Size(); i++)
		{
			ILayer layer = layers.GetLayer(i);
			if (layer.Type != LayerType.SourceGroupNodes && layer.Type != LayerType.TargetGroupNodes)
			{
				count++;
			}
		}
		return count;
	}

	private static int CountFirstLayerNormalNodes(ILayers layers, ILayoutDataProvider ldp)
	{
		int count = 0;
		for (ListCell listCell = layers.GetLayer(0).List.FirstCell; listCell != null; listCell = listCell.Succ())
		{
			Node node = (Node)listCell.Info;
			if (ldp.GetNodeData(node).Type == NodeDataType.Normal)
			{
				count++;
			}
		}
		return count;
	}
}

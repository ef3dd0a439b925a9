/*
 * Assigns each node a layer index by running an ILayerer on temporary data and then reverses edges
 * that point from a higher layer to a lower one. AssignNodeLayer gives every node a NormalNodeData
 * in a hashed map and serves it through LayoutDataProvider. The layerer builds Layer2 layers in a
 * LayerList, and each Layer2.Add writes the layer and the node's position back into that node's
 * data. LayerList renumbers layer indices only when Index is read after an insertion or removal
 * has shifted layers. The resulting indices are then copied into the caller's map, and that map
 * decides which edges are turned.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grid;
using zaldaNia.Layout.Hierarchic;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Adapts an ILayerer to INodeLayerAssigner: it runs the layerer on throwaway per-node data, copies
/// each node's layer index into the caller's map, and turns every edge that points upward so all
/// edges run top-down.
/// </summary>
internal class LayerAssigner : INodeLayerAssigner
{
	private ILayerer layerer;

	public LayerAssigner(ILayerer layerer)
	{
		if (layerer == null)
		{
			throw new ArgumentNullException();
		}
		this.layerer = layerer;
	}

	/// <summary>
	/// Returns the number of layers the layerer built. For every node that ends up in a layer,
	/// node2layer receives the index of that layer.
	/// </summary>
	public virtual int AssignNodeLayer(LayoutGraph graph, INodeMap node2layer, EdgeList reversedEdges)
	{
		INodeMap nodeMap = Maps.CreateHashedNodeMap();
		IEdgeMap edgeMap = Maps.CreateHashedEdgeMap();
		ILayoutDataProvider iLayoutDataProvider = new LayoutDataProvider(nodeMap, edgeMap);
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			// Layer2.Add casts the stored data to INodeLayerData and writes the layer and position
			// into it, so each node must have an entry before the layerer runs. The descriptors
			// are null, and a null hint falls back to DefaultHint.
			INodeData inodeData = new NormalNodeData(null, null, null);
			nodeMap.Set(node, inodeData);
			nodeCursor.Next();
		}
		ILayers iLayers = new LayerList(iLayoutDataProvider);
		layerer.AssignLayers(graph, iLayers, iLayoutDataProvider);
		// A layer's index in the list becomes the node's layer number, so the nodes of the third
		// layer get 2.
		for (int i = 0; i < iLayers.Size(); i++)
		{
			INodeCursor layerCursor = iLayers.GetLayer(i).List.Nodes();
			while (layerCursor.Ok)
			{
				Node node = layerCursor.Node;
				node2layer.SetInt(node, i);
				layerCursor.Next();
			}
		}
		// Cleared first so that, after the call, the list holds only edges reversed by this call.
		reversedEdges.Clear();
		IEdgeCursor edgeCursor = graph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			// Only strictly upward edges turn. An edge from layer 3 to layer 1 is reversed, while
			// an edge inside one layer is left as it is.
			if (node2layer.GetInt(edge.Source) > node2layer.GetInt(edge.Target))
			{
				// Layers are stored per node, so reversing an edge changes no entry in node2layer
				// that the rest of the loop reads.
				graph.ReverseEdge(edge);
				reversedEdges.Add(edge);
			}
			edgeCursor.Next();
		}
		return iLayers.Size();
	}

	/// <summary>
	/// Forwards to the public virtual method, so an override also takes effect for callers that
	/// hold only the interface.
	/// </summary>
	int INodeLayerAssigner.AssignNodeLayer(LayoutGraph graph, INodeMap layerID, EdgeList reversedEdges)
	{
		return AssignNodeLayer(graph, layerID, reversedEdges);
	}

	public virtual ILayerer Layerer
	{
		get
		{
			return layerer;
		}
		set
		{
			// Null is rejected here as in the constructor, but with ArgumentException rather than
			// ArgumentNullException.
			if (value == null)
			{
				throw new ArgumentException("null");
			}
			layerer = value;
		}
	}

	/// <summary>
	/// Common node data holding the layer, position, descriptors and group node. Operations on
	/// associated items, same-layer edges and creating border lines throw NotSupportedException,
	/// while the matching queries return null or 0.
	/// </summary>
	internal abstract class NodeDataBase : INodeData, INodeLayerData
	{
		internal ILayer layer;
		internal int position;
		internal readonly NodeLayoutDescriptor nodeLayoutDescriptor;

		internal SwimlaneDescriptor swimlaneDescriptor;

		internal zaldaNia.Algorithms.Node groupNode;

		public abstract NodeDataType Type { get; }

		internal NodeDataBase(NodeLayoutDescriptor nodeLayoutDescriptor, SwimlaneDescriptor swimlaneDescriptor)
		{
			this.nodeLayoutDescriptor = nodeLayoutDescriptor;
			this.swimlaneDescriptor = swimlaneDescriptor;
		}

		public virtual object IncrementalHint
		{
			get
			{
				return HierarchicLayoutCore.IncrementalHint.DefaultHint;
			}
		}

		public SwimlaneDescriptor SwimLaneDescriptor
		{
			get
			{
				return swimlaneDescriptor;
			}
		}

		public NodeLayoutDescriptor NodeLayoutDescriptor
		{
			get
			{
				return nodeLayoutDescriptor;
			}
		}

		public virtual Edge AssociatedEdge
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public virtual zaldaNia.Algorithms.Node AssociatedNode
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public virtual int Layer
		{
			get
			{
				// Valid only after SetLayer has been called. Reading Index may first renumber
				// every layer in the owning LayerList.
				return layer.Index;
			}
		}

		public virtual zaldaNia.Algorithms.Node ParentGroupNode
		{
			get
			{
				return null;
			}
		}

		public virtual int Position
		{
			get
			{
				return position;
			}
		}

		public virtual void SetLayer(ILayer layer)
		{
			this.layer = layer;
		}

		public virtual void SetPosition(int position)
		{
			this.position = position;
		}

		public virtual ILayers GroupLayers
		{
			get
			{
				return null;
			}
		}

		public virtual object GroupId
		{
			get
			{
				return null;
			}
		}

		public virtual zaldaNia.Algorithms.Node GroupNode
		{
			get
			{
				return groupNode;
			}
		}

		public virtual void SetGroupNode(zaldaNia.Algorithms.Node groupNode)
		{
			this.groupNode = groupNode;
		}

		public virtual ListCell FirstSameLayerEdgeCell
		{
			get
			{
				return null;
			}
		}

		public virtual ListCell AddSameLayerEdge(Edge edge)
		{
			throw new NotSupportedException();
		}

		public virtual void RemoveSameLayerEdge(ListCell cell)
		{
			throw new NotSupportedException();
		}

		public virtual int SameLayerEdgeCount()
		{
			return 0;
		}

		public virtual BorderLine GetNormalizedBorderLine(int side)
		{
			return null;
		}

		public virtual BorderLine CreateBorderLine(int side, INodeLayout nodeLayout)
		{
			throw new NotSupportedException();
		}

		public virtual void SetSwimLaneDescriptor(SwimlaneDescriptor swimlaneDescriptor)
		{
			this.swimlaneDescriptor = swimlaneDescriptor;
		}
	}

	/// <summary>
	/// Node data that allocates its same-layer edge list and its four border lines only when first
	/// needed.
	/// </summary>
	internal class NormalNodeData : LayerAssigner.NodeDataBase, INodeData, INodeLayerData
	{
		internal YList sameLayerEdges;

		internal BorderLine[] borderLines;

		internal readonly HierarchicLayoutCore.IncrementalHint defaultIncrementalHint;

		internal NormalNodeData(NodeLayoutDescriptor nodeLayoutDescriptor, SwimlaneDescriptor swimlaneDescriptor, HierarchicLayoutCore.IncrementalHint incrementalHint) : base(nodeLayoutDescriptor, swimlaneDescriptor)
		{
			// A null hint is replaced, so IncrementalHint never returns null for this type.
			if (incrementalHint == null)
			{
				incrementalHint = HierarchicLayoutCore.IncrementalHint.DefaultHint;
			}
			defaultIncrementalHint = incrementalHint;
		}

		public override object IncrementalHint
		{
			get
			{
				return defaultIncrementalHint;
			}
		}

		public override NodeDataType Type
		{
			get
			{
				return NodeDataType.Normal;
			}
		}

		public override ListCell FirstSameLayerEdgeCell
		{
			get
			{
				if (sameLayerEdges == null)
				{
					return null;
				}
				return sameLayerEdges.FirstCell;
			}
		}

		public override ListCell AddSameLayerEdge(Edge edge)
		{
			if (sameLayerEdges == null)
			{
				sameLayerEdges = new YList();
			}
			return sameLayerEdges.AddLast(edge);
		}

		public override void RemoveSameLayerEdge(ListCell cell)
		{
			// Only valid after AddSameLayerEdge has created the list and returned this cell.
			sameLayerEdges.RemoveCell(cell);
		}

		public override int SameLayerEdgeCount()
		{
			if (sameLayerEdges == null)
			{
				return 0;
			}
			return sameLayerEdges.Count;
		}

		/// <summary>
		/// Side must be 0 to 3, and each line is built once and then reused. Side 0 spans the width
		/// at y 0, side 1 spans the height at x = width, side 2 spans the width at y = height, and
		/// side 3 spans the height at x 0. For a 30 by 20 node, side 1 starts as BorderLine(0, 20,
		/// 30).
		/// </summary>
		public override BorderLine CreateBorderLine(int side, INodeLayout nodeLayout)
		{
			if (borderLines == null)
			{
				borderLines = new BorderLine[4];
			}
			if (borderLines[side] == null)
			{
				switch (side)
				{
				case 0:
					borderLines[side] = new BorderLine(0.0, nodeLayout.Width, 0.0);
					break;
				case 1:
					borderLines[side] = new BorderLine(0.0, nodeLayout.Height, nodeLayout.Width);
					break;
				case 2:
					borderLines[side] = new BorderLine(0.0, nodeLayout.Width, nodeLayout.Height);
					break;
				case 3:
					borderLines[side] = new BorderLine(0.0, nodeLayout.Height, 0.0);
					break;
				}
			}
			return borderLines[side];
		}

		/// <summary>
		/// Returns null until CreateBorderLine has run for some side, and also for any side not yet
		/// created.
		/// </summary>
		public override BorderLine GetNormalizedBorderLine(int side)
		{
			if (borderLines == null)
			{
				return null;
			}
			return borderLines[side];
		}
	}

	/// <summary>
	/// Plain lookups into the two maps, cast to the data types the layerer expects.
	/// </summary>
	internal sealed class LayoutDataProvider : ILayoutDataProvider
	{
		internal INodeMap nodeDataMap;

		internal IEdgeMap edgeDataMap;

		public LayoutDataProvider(INodeMap nodeDataMap, IEdgeMap edgeDataMap)
		{
			this.nodeDataMap = nodeDataMap;
			this.edgeDataMap = edgeDataMap;
		}

		public IEdgeData GetEdgeData(Edge edge)
		{
			return (IEdgeData)edgeDataMap.Get(edge);
		}

		public INodeData GetNodeData(zaldaNia.Algorithms.Node node)
		{
			return (INodeData)nodeDataMap.Get(node);
		}
	}

	internal sealed class LayerList : ILayers
	{
		internal readonly IList<object> layers;

		internal readonly ILayoutDataProvider dataProvider;

		/// <summary>
		/// Set when an insertion or removal shifts later layers. Their index fields stay stale
		/// until Layer2.Index triggers UpdateIndices.
		/// </summary>
		internal bool layersDirty;

		internal LayerList(ILayoutDataProvider dataProvider)
		{
			layers = new ObjectArrayList();
			this.dataProvider = dataProvider;
		}

		public ILayers CreateInstance()
		{
			return new LayerList(dataProvider);
		}

		public ILayer GetLayer(int index)
		{
			return (ILayer)layers[index];
		}

		/// <summary>
		/// A position below Count inserts a layer and marks later layers stale, and a position
		/// equal to Count appends without renumbering. Any other position throws. With 3 layers,
		/// Insert at 1 shifts the old layers 1 and 2 to 2 and 3.
		/// </summary>
		public ILayer Insert(LayerType type, int position)
		{
			if (layers.Count > position)
			{
				Layer2 layer = new Layer2(this, (sbyte)type, position);
				layers.Insert(position, layer);
				layersDirty = true;
				return layer;
			}
			if (layers.Count != position)
			{
				throw new IndexOutOfRangeException();
			}
			Layer2 appendedLayer = new Layer2(this, (sbyte)type, position);
			layers.Add(appendedLayer);
			return appendedLayer;
		}

		public void Remove(int index)
		{
			// Removing the last layer shifts no other layer, so no renumbering is needed.
			if (index < layers.Count - 1)
			{
				layersDirty = true;
			}
			((Layer2)CollectionExtensions.TakeAt(layers, index)).index = -1;
		}

		public int Size()
		{
			return layers.Count;
		}

		internal void UpdateIndices()
		{
			if (layersDirty)
			{
				for (int i = 0; i < layers.Count; i++)
				{
					((Layer2)layers[i]).index = i;
				}
				layersDirty = false;
			}
		}

		internal sealed class Layer2 : ILayer
		{
			internal int index;

			internal zaldaNia.Algorithms.NodeList nodes;

			internal sbyte layerType;

			internal EdgeList sameLayerEdgeList;

			private readonly LayerList owner;

			/// <summary>
			/// An index of -1 marks a layer that LayerList.Remove has already taken out, so it
			/// cannot be removed twice.
			/// </summary>
			public void Remove()
			{
				if (index < 0)
				{
					throw new InvalidOperationException();
				}
				owner.Remove(Index);
			}

			public Layer2(LayerList owner, sbyte layerType, int index)
			{
				this.owner = owner;
				nodes = new zaldaNia.Algorithms.NodeList();
				sameLayerEdgeList = new EdgeList();
				this.index = index;
				this.layerType = layerType;
			}

			/// <summary>
			/// The position is the count before appending, so nodes added in turn get 0, 1, 2.
			/// </summary>
			public void Add(zaldaNia.Algorithms.Node node)
			{
				INodeLayerData nodeData = (INodeLayerData)owner.dataProvider.GetNodeData(node);
				nodeData.SetLayer(this);
				nodeData.SetPosition(nodes.Count);
				nodes.Add(node);
			}

			public int Index
			{
				get
				{
					if (owner.layersDirty)
					{
						owner.UpdateIndices();
					}
					return index;
				}
			}

			/// <summary>
			/// This layer has no row: the getter always returns null, and the setter discards its
			/// value.
			/// </summary>
			public RowDescriptor Row
			{
				get
				{
					return null;
				}
				set
				{
				}
			}

			public zaldaNia.Algorithms.NodeList List
			{
				get
				{
					return nodes;
				}
			}

			public LayerType Type
			{
				get
				{
					return (LayerType)layerType;
				}
			}

			/// <summary>
			/// The given list must have as many nodes as the layer. Existing cells are overwritten
			/// in place, and each node's position is set to its new place.
			/// </summary>
			public void SetNodeOrder(YList list)
			{
				if (list.Count != nodes.Count)
				{
					throw new ArgumentException();
				}
				ListCell firstCell = list.FirstCell;
				ListCell nodeCell = nodes.FirstCell;
				int position = 0;
				while (firstCell != null)
				{
					Node node = (Node)firstCell.Info;
					nodeCell.Info = node;
					((INodeLayerData)owner.dataProvider.GetNodeData(node)).SetPosition(position);
					position++;
					firstCell = firstCell.Succ();
					nodeCell = nodeCell.Succ();
				}
			}

			/// <summary>
			/// The remaining nodes are renumbered in order. Removing B from A, B, C leaves A at 0
			/// and C at 1.
			/// </summary>
			public void Remove(zaldaNia.Algorithms.Node node)
			{
				int position = 0;
				for (ListCell listCell = nodes.FirstCell; listCell != null; listCell = listCell.Succ())
				{
					Node current = (Node)listCell.Info;
					if (current == node)
					{
						nodes.RemoveCell(listCell);
						continue;
					}
					((INodeLayerData)owner.dataProvider.GetNodeData(current)).SetPosition(position);
					position++;
				}
			}

			public YList SameLayerEdges
			{
				get
				{
					return sameLayerEdgeList;
				}
			}

			public void AddSameLayerEdge(Edge edge)
			{
				sameLayerEdgeList.Add(edge);
			}
		}
	}

	/// <summary>
	/// The write side of node data that Layer2 and the group code use to record the layer,
	/// position, group and same-layer edges.
	/// </summary>
	internal interface INodeLayerData : INodeData
	{
		void SetLayer(ILayer layer);

		void SetPosition(int position);

		void SetGroupNode(zaldaNia.Algorithms.Node groupNode);

		void SetSwimLaneDescriptor(SwimlaneDescriptor swimlaneDescriptor);

		ListCell AddSameLayerEdge(Edge edge);

		void RemoveSameLayerEdge(ListCell cell);
	}
}

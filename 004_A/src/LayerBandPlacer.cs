/*
 * Works out, for a node being placed into an existing drawing, the vertical band it may occupy
 * between the rows of nodes already there. AssignLayerBands must run first. It layers the
 * unaffected nodes from their current coordinates, then lets an incremental layerer slot the
 * affected nodes into those layers. It records each layer's extents and center, and whether the
 * layer holds any unaffected node. GetLayerIndex and GetLayerBounds only read that recorded state,
 * and the nested classes form a small node-data and layer store that both layerers write into
 * through ILayoutDataProvider and ILayers.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grid;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Hierarchic;

internal class LayerBandPlacer
{
  /// <summary>
  /// Extra padding added on every side of the filtered-node bounding box in GetFixedNodesBounds, on
  /// top of the layer distance and the node's own size.
  /// </summary>
  private const double BoundsMargin = 100;
  /// <summary>
  /// Layer index per node, filled by AssignLayerBands; stays -1 for group nodes, which are hidden
  /// during layering and so never land in a layer.
  /// </summary>
  private INodeMap layerIndexMap;
  /// <summary>
  /// Per-layer arrays indexed by layer number; min, max and center count only unaffected nodes and
  /// are meaningful only where layerHasFixedNodes is true.
  /// </summary>
  private double[] layerMinY;
  private double[] layerMaxY;
  private double[] layerCenterY;
  private bool[] layerHasFixedNodes;
  private double[] layerHeight;
  /// <summary>
  /// Vertical gap kept between a band and the neighbouring layers of unaffected nodes, and also
  /// part of the padding in GetFixedNodesBounds.
  /// </summary>
  private double layerDistance;

  internal LayerBandPlacer(double distance) => this.layerDistance = distance;

  public virtual void AssignLayerBands(LayoutGraph graph, GroupingSupport grouping)
  {
    // Rebuilt on every call, so a second call discards the earlier assignment.
    this.layerIndexMap = Maps.CreateHashedNodeMap();
    Rectangle2D boundingBoxInternal = graph.GetBoundingBoxInternal();
    // Fresh node data for every node, so both layerers below record layer and position in these
    // local objects.
    INodeMap data1 = Maps.CreateHashedNodeMap();
    IEdgeMap data2 = Maps.CreateHashedEdgeMap();
    ILayoutDataProvider dataProvider = new LayerBandPlacer.LayoutDataProvider(data1, data2);
    ILayers layers = new LayerBandPlacer.LayerCollection(dataProvider);
    INodeCursor nodeCursor1 = graph.GetNodeCursor();
    while (nodeCursor1.Ok)
    {
      Node node = nodeCursor1.Node;
      this.layerIndexMap.SetInt(nodeCursor1.Node, -1);
      INodeData nodeData = new LayerBandPlacer.NormalNodeData(null, null, null);
      data1.Set(node, nodeData);
      nodeCursor1.Next();
    }
    // Nodes flagged by this provider are the ones being placed; every other non-group node is
    // treated as fixed in place.
    IDataProvider dataProvider1 = graph.GetDataProvider(zaldaNia.Layout.Partial.PartialLayout.AffectedNodesDpKey);
    // Group nodes and affected nodes are hidden so the first layering sees only fixed nodes; the
    // affected ones are collected so they can be restored afterwards.
    LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
    NodeList nodeList = new NodeList();
    INodeCursor nodeCursor2 = graph.GetNodeCursor();
    while (nodeCursor2.Ok)
    {
      Node node = nodeCursor2.Node;
      if (grouping.IsGroupNode(node))
        layoutGraphHider.Hide(node);
      else if (dataProvider1.GetBool(node))
      {
        nodeList.Add(node);
        layoutGraphHider.Hide(node);
      }
      nodeCursor2.Next();
    }
    IEdgeCursor edgeCursor1 = graph.GetEdgeCursor();
    while (edgeCursor1.Ok)
    {
      Edge edge = edgeCursor1.Edge;
      if (edge.SelfLoop)
        layoutGraphHider.Hide(edge);
      edgeCursor1.Next();
    }
    // Groups the remaining fixed nodes into layers from their current positions.
    new AsIsLayerer()
    {
      MaximumNodeSize = 30.0
    }.AssignLayers(graph, layers, dataProvider);
    // Brings back the affected nodes with their edges so the incremental layerer can insert them,
    // while group nodes stay hidden.
    layoutGraphHider.UnhideNodes(nodeList, true);
    // Self-loops and, when this provider exists, edges not flagged as directed are hidden, so only
    // directed edges constrain where affected nodes go.
    IDataProvider dataProvider2 = graph.GetDataProvider(zaldaNia.Layout.Partial.PartialLayout.DirectedEdgesDpKey);
    IEdgeCursor edgeCursor2 = graph.GetEdgeCursor();
    while (edgeCursor2.Ok)
    {
      Edge edge = edgeCursor2.Edge;
      if (edge.SelfLoop || dataProvider2 != null && !dataProvider2.GetBool(edge))
        layoutGraphHider.Hide(edge);
      edgeCursor2.Next();
    }
    // Registered under the incremental key only for this call, so the layerer knows which nodes to
    // insert into the existing layers of the fixed nodes.
    graph.AddDataProvider(HierarchicLayoutCore.IncrementalNodesDpKey, dataProvider1);
    new ConstraintIncrementalLayerer(new WeightedLayerer()).AssignLayers(graph, layers, dataProvider);
    graph.RemoveDataProvider(HierarchicLayoutCore.IncrementalNodesDpKey);
    this.layerMinY = new double[layers.Size()];
    this.layerMaxY = new double[layers.Size()];
    this.layerHeight = new double[layers.Size()];
    this.layerCenterY = new double[layers.Size()];
    this.layerHasFixedNodes = new bool[layers.Size()];
    for (int index1 = 0; index1 < layers.Size(); ++index1)
    {
      ILayer layer = layers.GetLayer(index1);
      // Min starts at the box's MaxY and max at its MinY, so the first fixed node's Math.Min and
      // Math.Max replace both.
      this.layerMinY[index1] = boundingBoxInternal.MaxY;
      this.layerMaxY[index1] = boundingBoxInternal.MinY;
      int num = 0;
      INodeCursor nodeCursor3 = layer.List.Nodes();
      while (nodeCursor3.Ok)
      {
        Node node = nodeCursor3.Node;
        // Height is taken from every node in the layer, affected ones included, so the layer is at
        // least as tall as its tallest member.
        this.layerHeight[index1] = Math.Max(this.layerHeight[index1], graph.GetHeight(node));
        this.layerIndexMap.SetInt(node, index1);
        // Only unaffected nodes contribute to position. Example: fixed nodes at Y 100 with height
        // 20 and at Y 110 with height 40 give min 100, max 150, height 50 and center (110+130)/2 =
        // 120.
        if (!dataProvider1.GetBool(node))
        {
          ++num;
          this.layerCenterY[index1] += graph.GetCenterY(node);
          this.layerMinY[index1] = Math.Min(this.layerMinY[index1], graph.GetY(node));
          this.layerMaxY[index1] = Math.Max(this.layerMaxY[index1], graph.GetY(node) + graph.GetHeight(node));
          this.layerHeight[index1] = Math.Max(this.layerHeight[index1], this.layerMaxY[index1] - this.layerMinY[index1]);
        }
        nodeCursor3.Next();
      }
      if (num > 0)
      {
        this.layerHasFixedNodes[index1] = true;
        // Layers with only affected nodes keep the flag false and are skipped when GetLayerBounds
        // looks for neighbours.
        this.layerCenterY[index1] /= (double) num;
      }
    }
    // Restores group nodes and every hidden edge; the node data stays in the local maps only.
    layoutGraphHider.UnhideAll();
  }

  /// <summary>
  /// Returns -1 for nodes left out of the layering, such as group nodes.
  /// </summary>
  public virtual int GetLayerIndex(Node node) => this.layerIndexMap.GetInt(node);

  /// <summary>
  /// X and width come from the padded box around the filtered nodes; the vertical extent lies
  /// between the nearest layers above and below that hold unaffected nodes. Returns null for
  /// unlayered nodes.
  /// </summary>
  public virtual YRectangle GetLayerBounds(
    Node node,
    LayoutGraph graph,
    INodeMap nodeFilter)
  {
    int layerIndex = this.layerIndexMap.GetInt(node);
    if (layerIndex < 0)
      return null;
    // Without a neighbouring fixed layer on a side, that side falls back to the edge of this
    // padded box.
    Rectangle2D rectangle2D = this.GetFixedNodesBounds(graph, node, nodeFilter);
    double upperBound = rectangle2D.MinY;
    double upperCenter = rectangle2D.MinY;
    int index1 = layerIndex - 1;
    // Skips layers holding only affected nodes, since their extents were never set.
    while (index1 >= 0 && !this.layerHasFixedNodes[index1])
      --index1;
    if (index1 >= 0)
    {
      upperBound = this.layerMaxY[index1] + this.layerDistance;
      upperCenter = this.layerCenterY[index1];
    }
    double lowerBound = rectangle2D.MaxY;
    double lowerCenter = rectangle2D.MaxY;
    int index2 = layerIndex + 1;
    while (index2 < this.layerHasFixedNodes.Length && !this.layerHasFixedNodes[index2])
      ++index2;
    if (index2 < this.layerHasFixedNodes.Length)
    {
      lowerBound = this.layerMinY[index2] - this.layerDistance;
      lowerCenter = this.layerCenterY[index2];
    }
    // When the free gap is too small for the node, the band widens to the neighbours' centers.
    // Example: upper max 100, lower min 150 and distance 20 give bounds 120 and 130, a gap of 10;
    // a node of height 30 then gets centers 80 to 170 if they differ by more than 30.
    if (lowerBound - upperBound <= graph.GetHeight(node))
    {
      if (lowerCenter - upperCenter > graph.GetHeight(node))
        return new YRectangle(rectangle2D.X, upperCenter, rectangle2D.Width, lowerCenter - upperCenter);
      // Otherwise the band is exactly the node's height, centred between the two centers: centers
      // 100 and 120 with height 30 give offset (100-120+30)/2 = 5 and Y 95, so its middle is 110.
      double offset = (upperCenter - lowerCenter + graph.GetHeight(node)) * 0.5;
      return new YRectangle(rectangle2D.X, upperCenter - offset, rectangle2D.Width, graph.GetHeight(node));
    }
    return new YRectangle(rectangle2D.X, upperBound, rectangle2D.Width, lowerBound - upperBound);
  }

  /// <summary>
  /// Box around the nodes the filter accepts (all nodes when null), grown on each side by layer
  /// distance, margin and the node's size. Example: X span 0 to 200, distance 20, node width 40
  /// give X -160 and width 520. With no accepted node it is just the node's size at the origin.
  /// </summary>
  private Rectangle2D GetFixedNodesBounds(
    LayoutGraph graph,
    Node node,
    IDataProvider nodeFilter)
  {
    YDimension size = graph.GetSize(node);
    bool flag = false;
    double minX = double.MaxValue;
    double minY = double.MaxValue;
    double maxX = double.MinValue;
    double maxY = double.MinValue;
    INodeCursor nodeCursor = graph.GetNodeCursor();
    while (nodeCursor.Ok)
    {
      if (nodeFilter == null || nodeFilter.GetBool(nodeCursor.Node))
      {
        INodeLayout layout = graph.GetLayout(nodeCursor.Node);
        minX = Math.Min(minX, layout.X);
        minY = Math.Min(minY, layout.Y);
        maxX = Math.Max(maxX, layout.X + layout.Width);
        maxY = Math.Max(maxY, layout.Y + layout.Height);
        flag = true;
      }
      nodeCursor.Next();
    }
    return flag ? new Rectangle2D(minX - this.layerDistance - size.Width - BoundsMargin, minY - this.layerDistance - size.Height - BoundsMargin, maxX - minX + 2.0 * (this.layerDistance + BoundsMargin + size.Width), maxY - minY + 2.0 * (this.layerDistance + BoundsMargin + size.Height)) : new Rectangle2D(0.0, 0.0, size.Width, size.Height);
  }

  /// <summary>
  /// Per-node record the layerers read and write: layer, position within it, group node and
  /// swimlane descriptor. Members with no backing here throw NotSupportedException or return null
  /// or zero.
  /// </summary>
  private abstract class NodeDataBase : LayerBandPlacer.ILayeredNodeData, INodeData
  {
    internal ILayer assignedLayer;
    internal int layerOrder;
    internal readonly NodeLayoutDescriptor layoutDescriptor;
    internal SwimlaneDescriptor laneDescriptor;
    internal Node ownerGroupNode;

    public abstract zaldaNia.Layout.Hierarchic.NodeDataType Type { get; }

    internal NodeDataBase(NodeLayoutDescriptor nodeLayoutDescriptor, SwimlaneDescriptor swimlaneDescriptor)
    {
      this.layoutDescriptor = nodeLayoutDescriptor;
      this.laneDescriptor = swimlaneDescriptor;
    }

    public virtual object IncrementalHint
    {
      get => HierarchicLayoutCore.IncrementalHint.DefaultHint;
    }

    public SwimlaneDescriptor SwimLaneDescriptor => this.laneDescriptor;

    public NodeLayoutDescriptor NodeLayoutDescriptor => this.layoutDescriptor;

    public virtual Edge AssociatedEdge
    {
      get => throw new NotSupportedException();
      set => throw new NotSupportedException();
    }

    public virtual Node AssociatedNode
    {
      get => throw new NotSupportedException();
      set => throw new NotSupportedException();
    }

    /// <summary>
    /// Valid only after SetLayer; reads the layer's current index, which is renumbered lazily after
    /// inserts or removals.
    /// </summary>
    public virtual int Layer => this.assignedLayer.Index;

    public virtual Node ParentGroupNode => null;

    public virtual int Position => this.layerOrder;

    public virtual void SetLayer(ILayer layer) => this.assignedLayer = layer;

    public virtual void SetPosition(int position) => this.layerOrder = position;

    public virtual ILayers GroupLayers => null;

    public virtual object GroupId => null;

    public virtual Node GroupNode => this.ownerGroupNode;

    public virtual void SetGroupNode(Node groupNode) => this.ownerGroupNode = groupNode;

    public virtual ListCell FirstSameLayerEdgeCell => null;

    public virtual ListCell AddSameLayerEdgeCell(Edge edge) => throw new NotSupportedException();

    public virtual void RemoveSameLayerEdgeCell(ListCell cell) => throw new NotSupportedException();

    public virtual int SameLayerEdgeCount() => 0;

    public virtual BorderLine GetNormalizedBorderLine(int side) => null;

    public virtual BorderLine CreateBorderLine(int side, INodeLayout nodeLayout) => throw new NotSupportedException();

    public virtual void SetSwimlaneDescriptor(SwimlaneDescriptor swimlaneDescriptor) => this.laneDescriptor = swimlaneDescriptor;
  }

  /// <summary>
  /// Node data for ordinary nodes, adding a lazily created same-layer edge list and cached border
  /// lines; a null hint becomes the default hint.
  /// </summary>
  private class NormalNodeData : LayerBandPlacer.NodeDataBase, LayerBandPlacer.ILayeredNodeData, INodeData
  {
    internal YList sameLayerEdges;
    internal zaldaNia.Algorithms.Geometry.BorderLine[] borderLines;
    internal readonly HierarchicLayoutCore.IncrementalHint incrementalHintValue;

    internal NormalNodeData(
      NodeLayoutDescriptor nodeLayoutDescriptor,
      SwimlaneDescriptor swimlaneDescriptor,
      HierarchicLayoutCore.IncrementalHint hint)
      : base(nodeLayoutDescriptor, swimlaneDescriptor)
    {
      if ((object) hint == null)
        hint = HierarchicLayoutCore.IncrementalHint.DefaultHint;
      this.incrementalHintValue = hint;
    }

    public override object IncrementalHint => this.incrementalHintValue;

    public override zaldaNia.Layout.Hierarchic.NodeDataType Type => zaldaNia.Layout.Hierarchic.NodeDataType.Normal;

    public override ListCell FirstSameLayerEdgeCell => this.sameLayerEdges != null ? this.sameLayerEdges.FirstCell : null;

    public override ListCell AddSameLayerEdgeCell(Edge edge)
    {
      if (this.sameLayerEdges == null)
        this.sameLayerEdges = new YList();
      return this.sameLayerEdges.AddLast(edge);
    }

    /// <summary>
    /// Must follow an AddSameLayerEdgeCell on this node, since the list is only created there.
    /// </summary>
    public override void RemoveSameLayerEdgeCell(ListCell cell) => this.sameLayerEdges.RemoveCell(cell);

    public override int SameLayerEdgeCount() => this.sameLayerEdges != null ? this.sameLayerEdges.Count : 0;

    /// <summary>
    /// Each side's border line is created once and cached, so later calls return it even for a
    /// different layout. Sides 0 and 2 span the width at offsets 0 and height; sides 1 and 3 span
    /// the height at offsets width and 0. A side outside 0 to 3 fails on the array index.
    /// </summary>
    public override BorderLine CreateBorderLine(int side, INodeLayout nodeLayout)
    {
      if (this.borderLines == null)
        this.borderLines = new BorderLine[4];
      if (this.borderLines[side] == null)
      {
        switch (side)
        {
          case 0:
            this.borderLines[side] = new BorderLine(0.0, nodeLayout.Width, 0.0);
            break;
          case 1:
            this.borderLines[side] = new BorderLine(0.0, nodeLayout.Height, nodeLayout.Width);
            break;
          case 2:
            this.borderLines[side] = new BorderLine(0.0, nodeLayout.Width, nodeLayout.Height);
            break;
          case 3:
            this.borderLines[side] = new BorderLine(0.0, nodeLayout.Height, 0.0);
            break;
        }
      }
      return this.borderLines[side];
    }

    public override BorderLine GetNormalizedBorderLine(int side) => this.borderLines == null ? null : this.borderLines[side];
  }

  /// <summary>
  /// Adapts the two maps built in AssignLayerBands to the lookup interface the layerers use.
  /// </summary>
  private sealed class LayoutDataProvider : ILayoutDataProvider
  {
    internal INodeMap nodeDataMap;
    internal IEdgeMap edgeDataMap;

    public LayoutDataProvider(INodeMap nodeMap, IEdgeMap edgeMap)
    {
      this.nodeDataMap = nodeMap;
      this.edgeDataMap = edgeMap;
    }

    public IEdgeData GetEdgeData(Edge edge) => (IEdgeData) this.edgeDataMap.Get(edge);

    public INodeData GetNodeData(Node node) => (INodeData) this.nodeDataMap.Get(node);
  }

  /// <summary>
  /// Layer list shared by both layerers in AssignLayerBands; indices are renumbered lazily after an
  /// insert or removal in the middle.
  /// </summary>
  private sealed class LayerCollection : ILayers
  {
    internal readonly IList<object> items;
    internal readonly ILayoutDataProvider dataProvider;
    internal bool indicesDirty;

    internal LayerCollection(ILayoutDataProvider layoutDataProvider)
    {
      this.items = new ObjectArrayList();
      this.dataProvider = layoutDataProvider;
    }

    /// <summary>
    /// New empty collection sharing the same node-data lookup.
    /// </summary>
    public ILayers CreateInstance() => new LayerBandPlacer.LayerCollection(this.dataProvider);

    public ILayer GetLayer(int index) => (ILayer) this.items[index];

    /// <summary>
    /// Inserting before the end shifts later layers, so their stored indices go stale until
    /// RefreshIndices. Example: with layers 0 to 2, inserting at 1 leaves the old layer 1 reporting
    /// 1 until the next Index read renumbers it to 2. Appending needs no renumbering; a position
    /// past the end throws.
    /// </summary>
    public ILayer Insert(LayerType type, int position)
    {
      if (this.items.Count > position)
      {
        ILayer layer = new LayerBandPlacer.LayerCollection.Layer2(this, (sbyte)type, position);
        this.items.Insert(position, layer);
        this.indicesDirty = true;
        return layer;
      }
      if (this.items.Count != position)
        throw new IndexOutOfRangeException();
      ILayer layer1 = new LayerBandPlacer.LayerCollection.Layer2(this, (sbyte)type, position);
      this.items.Add(layer1);
      return layer1;
    }

    /// <summary>
    /// Removing the last layer leaves the others' indices correct. The removed layer's index
    /// becomes -1, which Layer2.Remove uses to refuse a second removal.
    /// </summary>
    public void Remove(int index)
    {
      if (index < this.items.Count - 1)
        this.indicesDirty = true;
      ((LayerBandPlacer.LayerCollection.Layer2) CollectionExtensions.TakeAt<object>(this.items, index)).layerIndex = -1;
    }

    public int Size() => this.items.Count;

    /// <summary>
    /// Renumbers every layer to its list position, only when an earlier insert or removal marked
    /// indices stale.
    /// </summary>
    internal void RefreshIndices()
    {
      if (!this.indicesDirty)
        return;
      for (int index = 0; index < this.items.Count; ++index)
        ((LayerBandPlacer.LayerCollection.Layer2) this.items[index]).layerIndex = index;
      this.indicesDirty = false;
    }

    /// <summary>
    /// Layer with an ordered node list and layer-level same-layer edges; each change writes layer
    /// and position back into the node's data.
    /// </summary>
    internal sealed class Layer2 : ILayer
    {
      internal int layerIndex;
      internal NodeList nodes;
      internal sbyte layerKind;
      internal EdgeList sameLayerEdgeList;
      private readonly LayerBandPlacer.LayerCollection owner;

      public void Remove()
      {
        if (this.layerIndex < 0)
          throw new InvalidOperationException();
        this.owner.Remove(this.Index);
      }

      public Layer2(LayerBandPlacer.LayerCollection layers, sbyte kind, int index)
      {
        this.owner = layers;
        this.nodes = new NodeList();
        this.sameLayerEdgeList = new EdgeList();
        this.layerIndex = index;
        this.layerKind = kind;
      }

      /// <summary>
      /// Appends the node and records the previous count as its position, keeping positions 0-based
      /// and contiguous.
      /// </summary>
      public void Add(Node node)
      {
        LayerBandPlacer.ILayeredNodeData nodeData = (LayerBandPlacer.ILayeredNodeData) this.owner.dataProvider.GetNodeData(node);
        nodeData.SetLayer(this);
        nodeData.SetPosition(this.nodes.Count);
        this.nodes.Add(node);
      }

      public int Index
      {
        get
        {
          if (this.owner.indicesDirty)
            this.owner.RefreshIndices();
          return this.layerIndex;
        }
      }

      /// <summary>
      /// No row is tracked: the getter returns null and the setter ignores its value.
      /// </summary>
      public RowDescriptor Row
      {
        get => null;
        set
        {
        }
      }

      public NodeList List => this.nodes;

      public LayerType Type => (LayerType) this.layerKind;

      /// <summary>
      /// Reuses the existing cells, overwriting their nodes in the given order and renumbering
      /// positions from 0; the list must hold exactly as many nodes as the layer.
      /// </summary>
      public void SetNodeOrder(YList list)
      {
        if (list.Count != this.nodes.Count)
          throw new ArgumentException();
        ListCell listCell1 = list.FirstCell;
        ListCell firstCell = this.nodes.FirstCell;
        int position = 0;
        while (listCell1 != null)
        {
          Node info = (Node) listCell1.Info;
          firstCell.Info = info;
          ((LayerBandPlacer.ILayeredNodeData) this.owner.dataProvider.GetNodeData(info)).SetPosition(position);
          ++position;
          listCell1 = listCell1.Succ();
          firstCell = firstCell.Succ();
        }
      }

      /// <summary>
      /// Drops the node's cell and renumbers the remaining nodes in order.
      /// </summary>
      public void Remove(Node node)
      {
        int position = 0;
        for (ListCell firstCell = this.nodes.FirstCell; firstCell != null; firstCell = firstCell.Succ())
        {
          Node info = (Node) firstCell.Info;
          if (info == node)
          {
            this.nodes.RemoveCell(firstCell);
          }
          else
          {
            ((LayerBandPlacer.ILayeredNodeData) this.owner.dataProvider.GetNodeData(info)).SetPosition(position);
            ++position;
          }
        }
      }

      /// <summary>
      /// Layer-level list, separate from the per-node lists in NormalNodeData.
      /// </summary>
      public YList SameLayerEdges => this.sameLayerEdgeList;

      public void AddSameLayerEdge(Edge edge) => this.sameLayerEdgeList.Add(edge);
    }
  }

  /// <summary>
  /// Write access to node data, used by Layer2 through the data provider to record layer and
  /// position.
  /// </summary>
  private interface ILayeredNodeData : INodeData
  {
    void SetLayer(ILayer layer);

    void SetPosition(int position);

    void SetGroupNode(Node groupNode);

    void SetSwimlaneDescriptor(SwimlaneDescriptor swimlaneDescriptor);

    ListCell AddSameLayerEdgeCell(Edge edge);

    void RemoveSameLayerEdgeCell(ListCell cell);
  }
}

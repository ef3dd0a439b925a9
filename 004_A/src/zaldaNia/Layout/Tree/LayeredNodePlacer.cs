using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

// The layered node placer is a tool class that is able to layout a tree according to the layers approach.

namespace zaldaNia.Layout.Tree
{
  /// <summary>
  ///  Places the nodes in <see cref="TreeLayout"/> using the layers approach.
  /// </summary>
  public class LayeredNodePlacer : RotatableNodePlacerBase
  {
    private RootAlignment rootAlignment = RootAlignment.CenterOverChildren;
    private bool polylineLabeling = false;
    private bool dendrogramStyle = false;

    // The vertical position of children's connectors within the mounting area of their parents
    private double verticalAlignment = 0.5;
    private double busAlignment = 0.3;
    private readonly object id;
    // The routing style for edges
    private int edgeRoutingStyle = (int)LayeredRoutingStyle.Straight;

    internal const double DefaultLayerSpacing = 40;
    private double layerSpacing = DefaultLayerSpacing;

    internal static readonly NodeDpKey<Layer> DistanceToParentKey = new NodeDpKey<Layer>(typeof(LayeredNodePlacer), "DistanceToParentMapDpKey");

    /// <summary>
    /// Creates a new instance of <see cref="LayeredNodePlacer"/> that uses 
    /// <see cref="RootAlignment.CenterOverChildren"/> as the root alignment strategy, and
    /// the string <code>"TheDefaultKey"</code> as its ID.
    /// </summary>
    public LayeredNodePlacer()
        : this(Matrix.Default, "TheDefaultKey")
    {
    }

    /// <summary>
    /// Creates a new instance of <see cref="LayeredNodePlacer"/> that uses 
    /// <see cref="RootAlignment.CenterOverChildren"/> as the root alignment strategy.
    /// </summary>
    public LayeredNodePlacer(Matrix modificationMatrix, object oId) : base(modificationMatrix)
    {
      id = oId;
    }

    /// <summary>
    /// Specifies whether or not edge routes are drawn in a dendrogram style.
    /// </summary>
    /// <value><code>true</code> if the dendrogram style is used; <code>false</code> otherwise.</value>
    public virtual bool DendrogramStyle
    {
      get { return dendrogramStyle; }
      set 
        { dendrogramStyle = value; }
    }

    /// <summary>
    /// Specifies whether or not the edges incident to a child node are routed so that the edge labels are placeable.
    /// </summary>
    /// <value><code>true</code> if polyline edge labeling is desired; <code>false</code> otherwise.</value>
    public virtual bool PolylineLabeling
    {
      get { return polylineLabeling; }
      set 
        { polylineLabeling = value; }
    }

    /// <summary>
    /// Determines the connector direction for a given node.
    /// </summary>
    /// <param name="child">The child node.</param>
    /// <returns>Always <see cref="ParentConnectorDirection.North"/>.</returns>
    protected override ParentConnectorDirection DetermineChildConnector(Node child)
    {
      return ParentConnectorDirection.North;
    }

    /// <summary>
    /// Calculates the subtree that represents the rooted tree of localRoot.
    /// </summary>
    /// <param name="localRoot">The current local root node for which we need to calculate its subtree.</param>
    /// <param name="parentConnectorDirection">The direction of the connection from the local root node to its parent.
    /// It can be any enum constant from <see cref="ParentConnectorDirection"/>.</param>
    /// <returns>The subtree shape for the tree whose root is <code>localRoot</code>.</returns>
    protected override RotatedSubtreeShape PlaceSubtree(Node localRoot, ParentConnectorDirection parentConnectorDirection)
    {
      RotatedSubtreeShape current = GetNodeShape(localRoot);

      // if there are no children, there is no more processing to be done
      if (localRoot.OutDegree == 0)
      {
        BindTargetPort(localRoot, parentConnectorDirection, current);
        return current;
      }

      // The layer map is filled by a processor's PreProcess; without it no child distance can be
      // derived, so a missing map is reported as an error instead of guessing.
      IDataProvider distanceMap = graph.GetDataProvider(DistanceToParentKey);
      if (distanceMap == null)
      {
        throw new InvalidOperationException("distances not set!");
      }

      Layer layer = (Layer)distanceMap.Get(localRoot);
      Matrix toLocalNodePlacerMatrix = this.ModificationMatrix.Inverse();
      NodeLayoutBox currentNodeBox = new NodeLayoutBox(toLocalNodePlacerMatrix, graph.GetLayout(localRoot));
      // The child connector y inside the node box: the box's value from GetY plus GetHeight
      // scaled by the vertical alignment; for example 10 + 30 * 0.5 = 25. Children are measured
      // from this same reference, so layer distances stay consistent between parent and child.
      double top = currentNodeBox.GetY() + currentNodeBox.GetHeight() * verticalAlignment;

      // The bus lies below the lowest extent of the parent's layer, not below this node, so all
      // buses in one layer end up at the same height.
      double nodeTop = top + layer.GetBottomExtent();

      // create common path where the mounting points are located
      RoutingBoundCollection.RoutingBound busPath = new RoutingBoundCollection.RoutingBound(new YPoint(0, nodeTop + layerSpacing * busAlignment));

      // holds the shape of the last processed edge subtree
      RotatedSubtreeShape lastSubtree = null;

      // whether the last subtree has been modified to fit together nicely 
      // with the reference segment of the current subtree 
      bool changedLast = false;

      // the x-position where the last edge has been routed
      double lastX = 0;

      for (Edge edge = localRoot.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
      {
        Node child = edge.Target;
        RotatedSubtreeShape childShape = GetSubtreeShape(child);

        Layer succLayer = (Layer)distanceMap.Get(child);
        double layerDistance = GetLayerDistance(layer, succLayer);

        // Each child is placed relative to the parent's connector reference, so a child two layers
        // down gets the larger distance from GetLayerDistance.
        double childTop = top + layerDistance;

        // Apply parent alignment by offsetting children accordingly
        NodeLayoutBox currentChildBox = new NodeLayoutBox(toLocalNodePlacerMatrix, graph.GetLayout(child));
        double childTopBefore = currentChildBox.GetY() + currentChildBox.GetHeight() * verticalAlignment;
        // Only the difference is applied, because the child subtree has already been laid out and
        // must move as a whole.
        double delta = childTop - childTopBefore;

        childShape.MoveY(delta);

        // whether this subtree has a greater y-distance than its predecessor subtree
        bool moreMove = (succLayer.GetIndex() - layer.GetIndex()) > 1;

        // if not the first subtree, move it next to the previous ones
        if (lastSubtree != null)
        {
          // calc the reference segment of the previous subtrees
          BorderLine refSegment = lastSubtree.GetBorderLine(1);
          // After a deeper child, or for a deeper child, the reference border is copied and
          // extended upward to the parent's bottom at the last connector x, so the new subtree
          // cannot pass into the gap beside a long vertical edge.
          if (changedLast || moreMove)
          {
            refSegment = new BorderLine(refSegment.Min, refSegment.Max, refSegment.MaxValue);
            if (current.GetMaxY() < refSegment.Min)
            {
              refSegment.MergeWithMax(new BorderLine(current.GetMaxY(), refSegment.Min, lastX));
            }
          }

          // Remember borders for later resetting
          BorderLine[] borders = new BorderLine[4];
          // The border lines are saved before the temporary vertical segment is added; they are
          // shifted with the subtree and written back afterwards, so the segment only affects the
          // approach and never stays in the shape.
          CaptureChildBorderLines(childShape, borders);

          // As a first step in bringing both subtrees together, we move childShape intelligently to the west so that they don't overlap
          double nodeX = childShape.GetConnectorX();
          // A vertical segment from the parent's bottom down to the child's top stands for the
          // incoming edge, so the edge is kept clear of previous siblings as well.
          childShape.AddLineSegment(nodeX, current.GetMaxY(), nodeX, childShape.GetMinY());

          BorderLine LA = refSegment.CreateCopy(false, false);
          LA.Grow(spacing, spacing, true);
          // The grown copy keeps at least the configured spacing between siblings; the returned
          // offset is the horizontal move actually made.
          ApproachResult subtreeProfile = childShape.ApproachWest(LA, spacing);
          ShiftBorderLines(borders, subtreeProfile.GetComponent(0));

          // Restore correct borders after moving
          ResetChildBorderLines(childShape, borders);
        }

        childShape.UpdateConnectorShape();
        childShape.UpdateOriginalShape();

        if (lastSubtree == null)
        {
          lastSubtree = childShape;
        }
        else
        {
          lastSubtree.MergeWith(childShape);
        }

        // The flag carries over to the next sibling, which must then respect the extended border
        // left by this deeper child.
        changedLast = moreMove;
        lastX = childShape.GetConnectorX();
      }

      // Align the parent node with its children
      if (TreeLayout.HasCriticalOutEdge(localRoot, graph))
      {
        RotatableNodePlacerBase.RootAlignment.CriticalAlignment.PerformAlignment(current, createdChildren, spacing);
      }
      else
      {
        this.rootAlignment.PerformAlignment(current, createdChildren, this.spacing);
      }

      current.UpdateOriginalShape();

      // Create the individual edge segments, using the bus points calculated
      // above. Then merge the childSubtree into the overall subtree.
      for (Edge edge = localRoot.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
      {
        Node child = edge.Target;

        // No segment routing
        if (!UsesOrthogonalRouting() && !PolylineLabeling && !DendrogramStyle)
        {
          graph.GetEdgeLayout(edge).ClearPoints();

          RotatedSubtreeShape childShape = GetSubtreeShape(child);

          // set start and target points of line
          double x1 = current.GetConnectorX();
          double y1 = current.GetConnectorY();
          double x2 = childShape.GetConnectorX();
          double y2 = childShape.GetConnectorY();

          childShape.AddLineSegment(x1, y1, x2, y2);
        }
        else
        {
          // create custom segmented edge route
          RotatedSubtreeShape childShape = GetSubtreeShape(child);
          RoutingBoundCollection.EdgeRoutingBounds router = CreateChildEdgeRouter(edge, childShape);
          if (UsesOrthogonalRouting() || DendrogramStyle)
          {
            // Orthogonal and dendrogram edges first pass through the shared bus so that all
            // children hang from one horizontal line.
            router.AddBound(busPath);
            router.AddMinYTarget(1);
            if (UsesOrthogonalRouting())
            {
              router.AddMinXTarget(0);
            }
          }
          // Finish previously created connector path
          router.FinishEdgeRouting();
        }
      }

      // Children are merged only after edge routing so the routed segments become part of the
      // combined subtree shape.
      current.MergeWith(createdChildren);

      BindTargetPort(localRoot, parentConnectorDirection, current);

      return current;
    }

    /// <summary>
    /// Shifts the given border lines horizontally by the given offset.
    /// </summary>
    /// <param name="borderLine">The border lines.</param>
    /// <param name="delta">The offset value.</param>  
    private void ShiftBorderLines(BorderLine[] borderLine, double delta)
    {
      borderLine[0].AddOffset(delta);
      borderLine[2].AddOffset(delta);
      borderLine[1].AddValueOffset(delta);
      borderLine[3].AddValueOffset(delta);
    }

    /// <summary>
    /// Copy childShape`s border borderLines into Lines.
    /// </summary>
    /// <param name="childShape">The child subtree shape.</param>
    /// <param name="borderLine">The border borderLines where the current borderLines of the child subtree shape will be saved</param>
    private void CaptureChildBorderLines(RotatedSubtreeShape childShape, BorderLine[] borderLine)
    {
      borderLine[0] = childShape.GetBorderLine(0).CreateCopy(false, false);
      borderLine[2] = childShape.GetBorderLine(2).CreateCopy(false, false);
      borderLine[1] = childShape.GetBorderLine(1).CreateCopy(false, false);
      borderLine[3] = childShape.GetBorderLine(3).CreateCopy(false, false);
    }

    /// <summary>
    /// Set childShapes border lines to line.
    /// </summary>
    /// <param name="lastChildShape">The subtree shape which border borderLines will be changed.</param>
    /// <param name="borderLine">The border borderLines to which the last subtree shape's borderLines will be set.</param>
    private void ResetChildBorderLines(RotatedSubtreeShape lastChildShape, BorderLine[] borderLine)
    {
      lastChildShape.SetBorderLine(0, borderLine[0]);
      lastChildShape.SetBorderLine(2, borderLine[2]);
      lastChildShape.SetBorderLine(1, borderLine[1]);
      lastChildShape.SetBorderLine(3, borderLine[3]);
    }

    /// <summary>
    /// Calculation of distance between parent and child node.
    /// </summary>
    /// <param name="predLayer">The layer the <code>localRoot</code> node is located at.</param>
    /// <param name="succLayer">The layer the <code>localRoot</code>'s successor node is located at.</param>
    /// <returns>The vertical distance between the <code>localRoot</code> node and its successor node.</returns> 
    private double GetLayerDistance(Layer predLayer, Layer succLayer)
    {
      // Distance between connector references: parent bottom extent, child top extent and one
      // spacing per layer step. For extents 20 and 15, spacing 40 and a step of 1: 20 + 15 + 40 =
      // 75.
      double distance = predLayer.GetBottomExtent() + succLayer.GetTopExtent()
                        //layer index difference multiplied by layer spacing
                        + ((double)(succLayer.GetIndex() - predLayer.GetIndex())) * layerSpacing;

      // In case that there are layers between the two layers
      // we need to add the extents of these layers
      LayerList layers = predLayer.GetOwner();
      // Every skipped layer also adds its full height; for a step of 2 with a middle layer of
      // extents 10 and 12, 22 is added on top of 20 + 15 + 80.
      for (int layerIndex = predLayer.GetIndex() + 1; layerIndex < succLayer.GetIndex(); layerIndex++)
      {
        Layer currentLayer = layers.TryGetLayer(layerIndex);
        distance += currentLayer.GetBottomExtent() + currentLayer.GetTopExtent();
      }

      return distance;
    }

    /// <summary>
    /// Returns whether edges are routed orthogonally.
    /// </summary>
    /// <returns> true if and only if the orthogonal routing style is set. </returns>
    private bool UsesOrthogonalRouting()
    {
      return edgeRoutingStyle == (int)LayeredRoutingStyle.Orthogonal;
    }

    /// <summary>
    /// Choose port positions according to node placement.
    /// </summary>
    /// <param name="node">The node for which the target port should be bound.</param>
    /// <param name="parentConnectorDirection">The direction of the connection from the local root node to its parent.</param>
    /// <param name="nodeRSubtreeShape">The shape located at the node.</param>
    private void BindTargetPort(Node node, ParentConnectorDirection parentConnectorDirection, RotatedSubtreeShape nodeRSubtreeShape)
    {
      // In plain style the target side is left unbound, as straight lines need no port.
      if (edgeRoutingStyle == (int)LayeredRoutingStyle.Straight)
      {
        return;
      }

      // A root has no parent edge and therefore no target port to bind.
      Edge parentEdge = node.FirstInEdge;
      if (parentEdge == null)
      {
        return;
      }

      PortConstraint pc = GetPortConstraint(node);

      RoutingBoundCollection.SubtreeRoutingBounds targetRouter = CreateTargetRouter(node, nodeRSubtreeShape);

      // For each parent direction the router grows the shape toward the requested port side, so
      // the incoming edge reaches that side around the node.
      switch (parentConnectorDirection)
      {
        case ParentConnectorDirection.North:
          switch (pc.Side)
          {
            case PortSide.West:
              {
                targetRouter.AddMinXTargetExpanded(0, true);
                break;
              }
            case PortSide.North:
              {
                break;
              }
            case PortSide.South:
              {
                targetRouter.AddMaxYTargetExpanded(0, true);
                targetRouter.AddMinXTargetExpanded(0, true);
                break;
              }
            case PortSide.East:
              {
                targetRouter.AddMaxXTargetExpanded(0, true);
                break;
              }
          }
          break;
        case ParentConnectorDirection.East:
          switch (pc.Side)
          {
            case PortSide.East:
              {
                break;
              }
            case PortSide.West:
              {
                targetRouter.AddMinXTargetExpanded(0, true);
                targetRouter.AddMinYTargetExpanded(1, true);
                break;
              }
            case PortSide.North:
              {
                targetRouter.AddMinYTargetExpanded(1, true);
                break;
              }
            case PortSide.South:
              {
                targetRouter.AddMaxYTargetExpanded(0, true);
                break;
              }
          }
          break;
        case ParentConnectorDirection.South:
          switch (pc.Side)
          {
            case PortSide.South:
              {
                targetRouter.AddMaxYTargetExpanded(0, true);
                targetRouter.AddMinXTargetExpanded(1, true);
                break;
              }
            case PortSide.North:
              {
                targetRouter.AddMinYTargetExpanded(0, true);
                targetRouter.AddMinXTargetExpanded(1, true);
                break;
              }
            // In the south direction any side other than North, South and East falls back to the
            // West handling.
            case PortSide.West:
            default:
              {
                targetRouter.AddMinXTargetExpanded(1, true);
                break;
              }
            case PortSide.East:
              {
                targetRouter.AddMaxXTargetExpanded(1, true);
                break;
              }
          }
          break;
        case ParentConnectorDirection.West:
          switch (pc.Side)
          {
            case PortSide.North:
              {
                targetRouter.AddMinYTargetExpanded(0, true);
                break;
              }
            case PortSide.South:
              {
                targetRouter.AddMaxYTargetExpanded(0, true);
                break;
              }
            case PortSide.East:
              {
                targetRouter.AddMaxXTargetExpanded(0, true);
                targetRouter.AddMinYTargetExpanded(1, true);
                break;
              }
          }
          break;
      }

      nodeRSubtreeShape.UpdateConnectorShape();
    }

    /// <inheritdoc/>
    public override IProcessor CreateProcessor(TreeLayout layouter, LayoutGraph graph, Node currentRoot)
    {
      IProcessor layering;
      // The dendrogram processor puts all leaves on the deepest layer; the standard one gives each
      // child the layer after its parent.
      if (dendrogramStyle == false)
      {
        StandardProcessor layerBuilder = new StandardProcessor(this, layouter, graph, currentRoot);
        layerBuilder.SetLayerSpacing(spacing);
        layering = layerBuilder;
      }
      else
      {
        DendrogramProcessor t = new DendrogramProcessor(this, layouter, graph, currentRoot);
        t.SetLayerSpacing(spacing);
        layering = t;
      }
      return layering;
    }

    /// <summary>
    /// Gets or sets the node alignment of <code>parent</code> node with respect to its children.
    /// </summary>
    /// <value>The node alignment.</value>
    /// <remarks>
    /// Default is <see cref="RootAlignment.CenterOverChildren"/>.
    /// </remarks>
    public virtual RootAlignment RootAlignment
    {
      get { return rootAlignment; }
      set 
        { rootAlignment = value; }
    }

    /// <summary>
    /// Sets the vertical position of children's connectors within the mounting area of their parents.
    /// </summary>
    /// <value>The vertical parent alignment.</value>
    /// <exception cref="System.ArgumentException">If the specified value falls outside the range 
    /// <code>[0, 1]</code>.</exception>
    /// <remarks>Value of <code>0.0</code> will align children at the top of the mounting area.
    ///   Value of <code>1.0</code> will align children at the bottom of the mounting area.
    ///   Value of <code>0.5</code> will align children at the middle of the mounting area.
    ///   The default value is <code>0.5</code>.</remarks>
    public virtual double VerticalAlignment
    {
      get { return verticalAlignment; }
      set
      {
        if (value < 0 || value > 1.0)
            throw new System.ArgumentException("Vertical alignment must be within [0,1]");
        verticalAlignment = value;
      }
    }

    /// <summary>
    /// Gets the ID of this instance.
    /// </summary>
    /// <value>The object used to identify this instance. Children placed by a
    /// <see cref="LayeredNodePlacer"/> with an equal ID share the layers of their parent.</value>
    public virtual object Id
    {
      get { return id; }
    }

    /// <summary>
    /// Sets the vertical space between two successive layers.
    /// </summary>
    /// <value>The layer spacing.</value>
    /// <remarks>The default value is <code>40.0.</code>.</remarks>
    /// <exception cref="System.ArgumentException">If a negative value is passed.</exception>
    public virtual double LayerSpacing
    {
      get { return layerSpacing; }
      set
      {
        if (value < 0.0) throw new System.ArgumentException("Negative layer spacing value: " + value);
        this.layerSpacing = value;
      }
    }

    /// <summary>
    /// Sets a value indicating whether to route edges by lines or freely.
    /// </summary>
    /// <value>The routing style for edges.</value>
    /// <exception cref="System.ArgumentException">If an unknown routing style is passed.</exception>
    public virtual LayeredRoutingStyle RoutingStyle
    {
      get { return (LayeredRoutingStyle)edgeRoutingStyle; }
      set 
      {
        // Only the values 0 and 1 of the routing style are accepted.
        if (((int)value < 0) || ((int)value > 1))
        {
          throw new System.ArgumentException("Unknown edge routing style: " + (int)value);
        }
        edgeRoutingStyle = (int)value;
      }
    }

    /// <summary>
    /// Sets the fraction of the vertical space between successive layers free space allotted for 
    /// the bus.
    /// </summary>
    /// <value>The bus alignment.</value>
    /// <remarks>The default value is <code>0.3.</code>.</remarks>
    /// <exception cref="System.ArgumentException">If specified value falls outside 
    /// the range <code>[0, 1]</code>.</exception>
    public virtual double BusAlignment
    {
      get { return busAlignment; }
      set
      {
        if (value < 0 || value > 1) throw new System.ArgumentException();
        this.busAlignment = value;
      }
    }


    /// <summary> 
    /// Layer shape
    /// </summary>
    internal class Layer
    {
      internal Layer(int depth, LayerList owner)
      {
        this.nodes = new NodeList();
        this.owner = owner;
        this.iDepth = depth;
      }

      internal virtual void AddNode(Node node, RotatedSubtreeShape nodeShape, Matrix directionMatrix)
      {
        nodes.Add(node);

        Matrix toLocalNodePlacerMatrix = directionMatrix.Inverse();
        NodeLayoutBox rCurrentNodeBox = new NodeLayoutBox(toLocalNodePlacerMatrix, owner.GetLayoutGraph().GetNodeLayout(node));
        // Top and bottom extents are measured from the node's connector reference at the layer
        // alignment, so nodes of different heights line up on it.
        double dTop = rCurrentNodeBox.GetY() + rCurrentNodeBox.GetHeight() * nodeAlignment;
        double dbCDistance = dTop - nodeShape.GetMinY();
        double atCDistance = nodeShape.GetMaxY() - dTop;

        // A layer's extents are the largest over all its nodes, so every layer is as tall as its
        // tallest member.
        if (dbCDistance > bDistance)
        {
          bDistance = dbCDistance;
        }
        if (atCDistance > aDistance)
        {
          aDistance = atCDistance;
        }
      }

      internal virtual void AddNodeWithPadding(Node node, TreeLayout layouter, Matrix directionMatrix, double aDistance, double bDistance)
      {
        TreeLayout.SubtreeShape currentNodeShape = layouter.CreateNodeShape(node);
        RotatedSubtreeShape currentRSS = new RotatedSubtreeShape(directionMatrix, currentNodeShape);

        Matrix toLocalNodePlacerMatrix = directionMatrix.Inverse();
        NodeLayoutBox currentNodeBox = new NodeLayoutBox(toLocalNodePlacerMatrix, owner.GetLayoutGraph().GetNodeLayout(node));
        double top = currentNodeBox.GetY() + currentNodeBox.GetHeight() * nodeAlignment;
        // The padding is added on both sides before comparing, so a layer reserves extra room
        // beyond the node shape.
        double adistance = top - currentRSS.GetMinY() + aDistance;
        double bdistance = currentRSS.GetMaxY() - top + bDistance;

        if (adistance > this.bDistance)
        {
          this.bDistance = adistance;
        }
        if (bdistance > this.aDistance)
        {
          this.aDistance = bdistance;
        }
      }

      public virtual double GetBottomExtent()
      {
        return aDistance;
      }

      public virtual double GetTopExtent()
      {
        return this.bDistance;
      }

      internal virtual NodeList GetNodes()
      {
        return nodes;
      }

      internal virtual int GetIndex()
      {
        return iDepth;
      }

      internal virtual LayerList GetOwner()
      {
        return owner;
      }

      public virtual double GetAlignment()
      {
        return nodeAlignment;
      }

      public virtual void SetAlignment(double nodeAlignment)
      {
        this.nodeAlignment = nodeAlignment;
      }

      internal virtual Layer GetNextLayer()
      {
        // Asking for the next layer creates it when it does not exist yet, so this never returns
        // null.
        return GetOwner().GetOrCreateLayer(this.iDepth + 1);
      }

      public virtual double GetSpanToNext()
      {
        double distance = GetNextLayer().GetTopExtent();

        // Distance from this layer's reference to the next: bottom extent, spacing and the next
        // layer's top extent; for 20, 40 and 15 it is 75.
        return GetBottomExtent() + layerSpacing + distance;
      }

      public virtual double GetSpacing()
      {
        return layerSpacing;
      }

      public virtual void SetSpacing(double layerSpacing)
      {
        this.layerSpacing = layerSpacing;
      }

      double layerSpacing;
      NodeList nodes;
      double nodeAlignment;
      double aDistance, bDistance;

      int iDepth;
      LayerList owner;
    }

    internal class LayerList
    {
      internal LayerList(LayeredNodePlacer outerInstance, LayoutGraph graph)
      {
        this.outerInstance = outerInstance;
        vector = new ObjectArrayList();
        this.graph = graph;
      }

      internal virtual Layer CreateLayer(int depth)
      {
        // Layers must be created strictly in order, so the index always equals the position in the
        // list.
        if (vector.Count != depth)
        {
          throw new InvalidOperationException("Cannot try to create layer with index " + depth + ". First create layer " + vector.Count);
        }
        Layer shape = new Layer(depth, this);
        shape.SetSpacing(outerInstance.layerSpacing);
        shape.SetAlignment(outerInstance.verticalAlignment);
        vector.Add(shape);
        return shape;
      }

      /// <summary>
      /// Returns null for an index not yet created.
      /// </summary>
      internal virtual Layer TryGetLayer(int depth)
      {
        if (vector.Count > depth)
        {
          return (Layer)vector[depth];
        }
        return null;
      }

      internal Layer GetOrCreateLayer(int iPos)
      {
        if (vector.Count <= iPos)
        {
          return CreateLayer(iPos);
        }
        else
          return (Layer)vector[iPos];
      }

      internal virtual LayoutGraph GetLayoutGraph()
      {
        return graph;
      }

      internal virtual double GetSpacing()
      {
        return layerDistance;
      }

      internal virtual void SetSpacing(double layerDistance)
      {
        this.layerDistance = layerDistance;
      }

      internal virtual IList<object> GetLayers()
      {
        return vector;
      }

      IList<object> vector;
      LayoutGraph graph;
      double layerDistance;
      private readonly LayeredNodePlacer outerInstance;
    }

    internal class StandardProcessor : IProcessor
    {
      private TreeLayout layouter;
      private readonly LayoutGraph graph;
      private readonly Node currentRoot;
      double layerDistance;
      INodeMap nodeMap;
      private readonly LayeredNodePlacer layeredNodePlacer;

      internal StandardProcessor(LayeredNodePlacer outerInstance, TreeLayout layouter, LayoutGraph graph, Node currentRoot)
      {
        this.layeredNodePlacer = outerInstance;
        this.layouter = layouter;
        this.graph = graph;
        this.currentRoot = currentRoot;
      }

      /// <inheritdoc/>
      public virtual void PreProcess(IDataMap nodePlacerDataProvider, IDataMap portAssignmentDataProvider, IDataMap childComparatorProvider)
      {
        // Create the NodeMap for the MapKey and add it as a DataProvider to the LayoutGraph
        IDataProvider distanceMap = graph.GetDataProvider(LayeredNodePlacer.DistanceToParentKey);
        // An existing map that already holds the current root means an enclosing placer with this
        // layering has built the layers, so they are shared instead of rebuilt.
        if (distanceMap != null && distanceMap.Get(currentRoot) != null)
          return;

        if (distanceMap == null)
        {
          nodeMap = graph.CreateNodeMap();
          distanceMap = nodeMap;
          graph.AddDataProvider(LayeredNodePlacer.DistanceToParentKey, distanceMap);
        }
        BuildLayers(distanceMap, nodePlacerDataProvider);
      }

      internal virtual LayerList BuildLayers(IDataProvider nodeShapeProvider, IDataMap nodePlacers)
      {
        LayerList layers = new LayerList(layeredNodePlacer, graph);
        layers.SetSpacing(layerDistance);

        NodeList leftOverNodes = new NodeList();
        leftOverNodes.Add(currentRoot);
        while (leftOverNodes.Count > 0)
        {
          Node node = leftOverNodes.PopNode();
          Layer actualLayer;

          // Every node except the starting root goes one layer below its parent, whose layer is
          // already set because parents are popped before their children.
          if (node != currentRoot && node.FirstInEdge != null)
          {
            Node predecessor = node.FirstInEdge.Source;
            actualLayer = ((Layer)nodeShapeProvider.Get(predecessor)).GetNextLayer();
          }
          else
          {
            actualLayer = layers.CreateLayer(0);
          }

          // calculate subtree shape
          TreeLayout.SubtreeShape currentNodeShape = layouter.CreateNodeShape(node);
          RotatedSubtreeShape currentRSS = new RotatedSubtreeShape(layeredNodePlacer.matrix, currentNodeShape);

          actualLayer.AddNode(node, currentRSS, layeredNodePlacer.matrix);

          ((IDataAcceptor)nodeShapeProvider).Set(node, actualLayer);

          INodePlacer currentNodePlacer = GetNodePlacer(nodePlacers, node);
          // Only children whose placer is a layered placer with an equal Id join these layers;
          // other subtrees are laid out on their own.
          if (currentNodePlacer is LayeredNodePlacer && layeredNodePlacer.Id.Equals(((LayeredNodePlacer)currentNodePlacer).Id))
          {
            for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
            {
              Node child = edge.Target;
              leftOverNodes.Add(child);
            }
          }
        }

        return layers;
      }

      private INodePlacer GetNodePlacer(IDataProvider nodePlacers, Node node)
      {
        object bindPlacer = nodePlacers.Get(node);
        if (!(bindPlacer is INodePlacer))
          return layouter.DefaultNodePlacer;
        return (INodePlacer)bindPlacer;
      }

      /// <inheritdoc/>
      public virtual void PostProcess()
      {
        // Only the processor that created the map disposes it, so a shared map stays in place for
        // its owner.
        if (nodeMap != null)
        {
          graph.DisposeNodeMap(nodeMap);
          graph.RemoveDataProvider(LayeredNodePlacer.DistanceToParentKey);
          nodeMap = null;
        }
      }

      public virtual double GetLayerSpacing()
      {
        return layerDistance;
      }

      public virtual void SetLayerSpacing(double layerDistance)
      {
        this.layerDistance = layerDistance;
      }
    }

    internal class DendrogramProcessor : IProcessor
    {
      private TreeLayout layouter;
      private LayoutGraph graph;
      private Node root;
      private Node currentRoot;
      private INodeMap nodeMap;
      private int maxDepth;
      private int currentRootDepth;
      private double layerDistance;
      private readonly LayeredNodePlacer layeredNodePlacer;

      internal DendrogramProcessor(LayeredNodePlacer outerInstance, TreeLayout layouter, LayoutGraph graph, Node currentRoot)
      {
        this.layeredNodePlacer = outerInstance;
        this.layouter = layouter;
        this.graph = graph;
        this.currentRoot = currentRoot;

        INodeMap d = graph.CreateNodeMap();
        root = Trees.GetRoot(graph);
        Trees.GetSubTreeDepths(graph, d);
        maxDepth = d.GetInt(root);
        currentRootDepth = d.GetInt(currentRoot);
        graph.DisposeNodeMap(d);
      }

      /// <inheritdoc/>
      public virtual void PreProcess(IDataMap nodePlacerDataProvider, IDataMap portAssignmentDataProvider, IDataMap childComparatorProvider)
      {
        if (graph.GetDataProvider(LayeredNodePlacer.DistanceToParentKey) == null)
        {
          nodeMap = graph.CreateNodeMap();
          graph.AddDataProvider(LayeredNodePlacer.DistanceToParentKey, nodeMap);
        }
        BuildLayers(graph.GetDataProvider(LayeredNodePlacer.DistanceToParentKey), nodePlacerDataProvider);
      }

      internal virtual LayerList BuildLayers(IDataProvider nodeShapeProvider, IDataMap nodePlacers)
      {
        LayerList layers = new LayerList(layeredNodePlacer, graph);
        layers.SetSpacing(layerDistance);

        // One layer per depth level of the whole tree, so all leaves can share the deepest one.
        Layer[] tLayer = new Layer[maxDepth];

        for (int i = 0; i < maxDepth; i++)
        {
          tLayer[i] = layers.CreateLayer(i);
        }

        // Iterative adding of the children layer requirements to the layers
        NodeList leftOverNodes = new NodeList();

        if (!graph.Empty)
        {
          Node rootLeftOverNodes = graph.FirstNode;

          INodeCursor nc = graph.GetNodeCursor();
          while (nc.Ok)
          {
            if (nc.Node.InDegree == 0)
            {
              rootLeftOverNodes = nc.Node;
              break;
            }
            nc.Next();
          }

          // Collects nodes in post order from the first node with no incoming edge, starting at
          // the first node if none is found.
          new PostOrderCollector(leftOverNodes) { DirectedMode = true }.Start(graph, rootLeftOverNodes);
        }

        // After reversing, every child comes before its parent, so the layers of the successors
        // are known when an inner node is handled.
        leftOverNodes.Reverse();
        INodeCursor cursor = leftOverNodes.Nodes();

        while (cursor.Ok)
        {
          Node currentNode = cursor.Node;
          Layer actualLayer;

          if (currentNode.OutDegree == 0)
          {
            // Every leaf goes to the deepest layer, which gives the dendrogram form.
            actualLayer = tLayer[maxDepth - 1];
            // calculate subtree shape
            TreeLayout.SubtreeShape currentNodeShape = layouter.CreateNodeShape(currentNode);
            RotatedSubtreeShape currentRSS = new RotatedSubtreeShape(layeredNodePlacer.matrix, currentNodeShape);
            actualLayer.AddNode(currentNode, currentRSS, layeredNodePlacer.matrix);
            ((IDataAcceptor)nodeShapeProvider).Set(currentNode, actualLayer);
          }
          else if (currentNode == root)
          {
            actualLayer = tLayer[0];
            // calculate subtree shape
            TreeLayout.SubtreeShape currentNodeShape = layouter.CreateNodeShape(currentNode);
            RotatedSubtreeShape currentRSS = new RotatedSubtreeShape(layeredNodePlacer.matrix, currentNodeShape);
            actualLayer.AddNode(currentNode, currentRSS, layeredNodePlacer.matrix);
            ((IDataAcceptor)nodeShapeProvider).Set(currentNode, actualLayer);
          }
          else
          {
            // An inner node goes one layer above its highest child; with children on layers 3 and
            // 5 it lands on layer 2.
            int iMax = Int32.MaxValue;
            INodeCursor suc = currentNode.GetSuccessorCursor();
            while (suc.Ok)
            {
              Node succ = suc.Node;
              Layer succlayer = (Layer)nodeShapeProvider.Get(succ);
              if (succlayer.GetIndex() < iMax)
                iMax = succlayer.GetIndex();
              suc.Next();
            }
            actualLayer = tLayer[iMax - 1];
            TreeLayout.SubtreeShape currentNodeShape = layouter.CreateNodeShape(currentNode);
            RotatedSubtreeShape currentRSS = new RotatedSubtreeShape(layeredNodePlacer.matrix, currentNodeShape);
            actualLayer.AddNode(currentNode, currentRSS, layeredNodePlacer.matrix);
            ((IDataAcceptor)nodeShapeProvider).Set(currentNode, actualLayer);
          }
          cursor.Next();
        }

        return layers;
      }

      /// <inheritdoc/>
      public virtual void PostProcess()
      {
        if (nodeMap != null)
        {
          graph.DisposeNodeMap(nodeMap);
          graph.RemoveDataProvider(LayeredNodePlacer.DistanceToParentKey);
          nodeMap = null;
        }
      }

      public virtual double GetLayerSpacing()
      {
        return layerDistance;
      }

      public virtual void SetLayerSpacing(double layerDistance)
      {
        this.layerDistance = layerDistance;
      }

      private sealed class PostOrderCollector : Dfs
      {
        public PostOrderCollector(NodeList leftOverNodes)
        {
            this.leftOverNodes = leftOverNodes;
        }

        private readonly NodeList leftOverNodes;

        protected override void PostVisit(Node currentNode, int currentDfsNumber, int currentComponentNumber)
        {
          leftOverNodes.AddFirst(currentNode);
        }
      }
    }
  }
}

using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Tree
{
  /// <summary>
  /// This node placer places the assistant children of a local root left and right below it, using a
  /// <see cref="LeftRightNodePlacer"/>. All remaining children are grouped below the assistants and placed
  /// by the child node placer.
  /// </summary>
  public class AssistantNodePlacer:RotatableNodePlacerBase{
    /// <summary>
    /// Placer for the non-assistant children, which are all hung below one temporary node; defaults
    /// to a bus-creating SimpleNodePlacer with median root alignment.
    /// </summary>
    private INodePlacer nodePlacer;

    /// <summary>
    /// Places the assistants left and right of the root; when non-assistants exist, their group is
    /// the last child and goes to the bottom.
    /// </summary>
    private LeftRightNodePlacer leftRightNodePlacer;

    /// <summary>
    /// Marks the nodes that are placed as assistants of their parent.
    /// </summary>
    public static readonly NodeDpKey<bool> AssistantNodeDpKey = new NodeDpKey<bool>(typeof(AssistantNodePlacer),"AssistantNodeDpKey");

    public AssistantNodePlacer(): this(Matrix.Default){
    }

    public AssistantNodePlacer(Matrix modificationMatrix):base(modificationMatrix){
      // Both inner placers get the same matrix, so assistants and the other children turn with
      // this placer in every tree direction.
      leftRightNodePlacer = new LeftRightNodePlacer(modificationMatrix);
      nodePlacer = new SimpleNodePlacer(modificationMatrix, RootAlignment.Center);
      var snp = (SimpleNodePlacer) nodePlacer;
      snp.CreateBus = true;
      snp.RootAlignment = RootAlignment.Median;
    }

    /// <summary>
    /// Not used
    /// </summary>
    protected override ParentConnectorDirection DetermineChildConnector(Node child){
      throw new InvalidOperationException("Should not be called");
    }

    public override void DetermineChildConnectors(Node localRoot, IDataMap connectorMap){
      LayoutGraph graph = (LayoutGraph) localRoot.Graph;
      Edge specialChild = FindSpecialChildEdge(graph, localRoot);
      if (specialChild != null){
        // Moves the first non-assistant edge to the end of the out-edge list so the left-right
        // placer treats it as the last child and puts it on the bottom.
        graph.ChangeEdge(specialChild, specialChild.Source, specialChild.Source.LastOutEdge, GraphElementInsertion.After, specialChild.Target, null, GraphElementInsertion.Before);
        // PlaceLastOnBottom must be set on every call, because the same left-right placer is
        // shared by all local roots.
        leftRightNodePlacer.PlaceLastOnBottom = true;
      } else {
        leftRightNodePlacer.PlaceLastOnBottom = false;
      }

      leftRightNodePlacer.DetermineChildConnectors(localRoot, connectorMap);
    }


    public override IProcessor CreateProcessor(TreeLayout layouter, LayoutGraph graph, Node currentRoot){
      // A leaf has nothing to group, so no temporary node or helper edge is needed.
      if(currentRoot.OutDegree == 0) return null;
      return new AssistantProcessor(this, graph, currentRoot);
    }

    private class AssistantProcessor : IProcessor {
      private readonly AssistantNodePlacer theNodePlacer;
      readonly DefaultPortAssignment portAssignment = new DefaultPortAssignment();
      readonly LayoutGraph graph;
      readonly Node currentRoot;


      Edge helper;

      public  AssistantProcessor(AssistantNodePlacer theNodePlacer, LayoutGraph graph, Node currentRoot) {
        this.theNodePlacer = theNodePlacer;
        this.graph = graph;
        this.currentRoot = currentRoot;
      }

      public virtual void PreProcess(IDataMap nodePlacerDataProvider, IDataMap portAssignmentDataProvider, IDataMap childComparatorProvider) {
        // create specialChild node and reorder out edges of current root
        Node specialChild = graph.CreateNode();
        INodeLayout layout = graph.GetLayout(specialChild);
        // The node is only a junction for the group, so it gets a 1 x 1 size at the origin.
        layout.SetSize(1.0d, 1.0d);
        layout.SetLocation(0.0d, 0.0d);

        portAssignmentDataProvider.Set(specialChild, portAssignment);

        IDataProvider specialChildDp = graph.GetDataProvider(AssistantNodeDpKey);

        if (currentRoot.OutDegree > 0) {
          // The root's comparer is read before it is replaced, so it can still sort the children
          // here.
          var comparator = (IComparer<object>)childComparatorProvider.Get(currentRoot);
          // From now on the root's children must keep the order set below, so the layout gets a
          // comparer that rates every pair equal.
          childComparatorProvider.Set(currentRoot, new NullEdgeComparer());
          if (comparator != null)
          {
            var normalChildren = new EdgeList();
            for (Edge child = currentRoot.FirstOutEdge; child != null; child = child.NextOutEdge)
            {
              // With no assistant map at all, every child counts as a normal child and moves to
              // the temporary node.
              if (specialChildDp == null || !specialChildDp.GetBool(child.Target))
              {
                normalChildren.Add(child);
              }
            }

            // sort the children according to the comparator
            normalChildren.Sort(comparator);

            for (var eic = normalChildren.Edges(); eic.Ok; eic.Next())
            {
              // change current root of normal children to "specialChild" node
              graph.ChangeEdge(eic.Edge, specialChild, eic.Edge.Target);
            }
            // Only assistant edges are left at the root at this point, so the same comparer orders
            // them.
            currentRoot.SortOutEdges(comparator);
          }
          else
          {
            Edge next;
            // Next is read before ChangeEdge, because moving the edge takes it out of the root's
            // out-edge list.
            for (var child = currentRoot.FirstOutEdge; child != null; child = next)
            {
              next = child.NextOutEdge;
              if (specialChildDp == null || !specialChildDp.GetBool(child.Target))
              {
                graph.ChangeEdge(child, specialChild, child.Target);
              }
            }
          }
        }

        // If every child is an assistant, the temporary node is removed and no helper edge is
        // made, which is why PostProcess does nothing when helper is null.
        if (specialChild.OutDegree > 0) {
          // create helper edge from currentRoot to specialChild
          helper = graph.CreateEdge(currentRoot, specialChild);
        } else {
          graph.RemoveNode(specialChild);
        }
        // assign the child node placer to the specialChild node
        nodePlacerDataProvider.Set(specialChild, theNodePlacer.nodePlacer);
      }

      public virtual void PostProcess() {
        if (helper == null) {
          return;
        }
        Node specialChild = helper.Target;
        // Port of the helper edge at the root, used below as the source port of each edge that
        // moves back.
        YPoint helperTarget = graph.GetSourcePointRel(helper);
        YList helperBends = graph.GetPointList(helper);
        // Routes through the temporary node's center, so moved edges still run down to the bus
        // below the assistants.
        helperBends.Add(graph.GetCenter(specialChild));


        Edge next;
        for (Edge child = specialChild.FirstOutEdge; child != null; child = next) {
          next = child.NextOutEdge;
          // change the children of the current specialChild to the new current root
          graph.ChangeEdge(child, currentRoot, child.Target);
          // maintain the correct routing
          YList points = new YList(helperBends);
          points.AddAll(graph.GetPointList(child));
          graph.SetPoints(child, points);
          graph.SetSourcePointRel(child, helperTarget);
        }
        // remove temporary objects
        graph.RemoveNode(specialChild);
      }
    }

    /// <summary>
    /// Gets or sets the spacing, which is also used by the placer of the assistant children.
    /// </summary>
    public override double Spacing{
      get { return base.Spacing; }
      // Kept in step, so assistants and the other children use the same spacing.
      set {
        base.Spacing = value;
        leftRightNodePlacer.Spacing = value;
      }
    }


    public override TreeLayout.SubtreeShape PlaceSubtree(IDataProvider nodeShapeProvider, IDataProvider subtreeShapeProvider, LayoutGraph graph, Node localRoot, ParentConnectorDirection parentConnectorDirection){
      if (localRoot.OutDegree == 0){
        // A leaf subtree is just the node's own shape.
        return (TreeLayout.SubtreeShape) nodeShapeProvider.Get(localRoot);
      }

      // These fields are set again for every local root, because one placer instance can serve
      // many roots.
      this.nodeShapeProvider = nodeShapeProvider;
      this.subtreeShapeProvider = subtreeShapeProvider;
      this.graph = graph;
      createdChildren = new ObjectArrayList();

      Edge specialChild = FindSpecialChildEdge(graph, localRoot);
      if (specialChild != null){
        // Same reordering as in DetermineChildConnectors; both must agree, or the connectors and
        // the placement will treat different children as the bottom one.
        graph.ChangeEdge(specialChild, specialChild.Source, specialChild.Source.LastOutEdge, GraphElementInsertion.After, specialChild.Target, null, GraphElementInsertion.Before);
        leftRightNodePlacer.PlaceLastOnBottom = true;
      } else {
        leftRightNodePlacer.PlaceLastOnBottom = false;
      }

      return leftRightNodePlacer.PlaceSubtree(nodeShapeProvider, subtreeShapeProvider, graph, localRoot, parentConnectorDirection);
    }


    /// <summary>
    /// Returns the first out-edge whose target is not an assistant, or null if all children are
    /// assistants; with no assistant map the first out-edge is returned.
    /// </summary>
    private static Edge FindSpecialChildEdge(LayoutGraph layoutGraph, Node node) {
      var specialChildDp = layoutGraph.GetDataProvider(AssistantNodeDpKey);
      for (Edge child = node.FirstOutEdge; child != null; child = child.NextOutEdge) {
        if (specialChildDp == null || !specialChildDp.GetBool(child.Target)) {
          return child;
        } 
      }
      return null;
    }

    protected override RotatedSubtreeShape PlaceSubtree(Node localRoot, ParentConnectorDirection parentConnectorDirection){
      throw new InvalidOperationException("Should not be called");
    }

    /// <summary>
    /// Returns or sets the node placer that is used to place the child nodes of this localRoot.
    /// </summary>
    public virtual INodePlacer ChildNodePlacer{
      get { return nodePlacer; }
      set { nodePlacer = value; }
    }

  /// <inherit/> 
  public override System.Collections.Generic.IComparer<object> CreateComparer()
    {
      // The left-right comparer orders assistants; non-assistants use the child placer's comparer
      // only if that placer can make one from the sketch, and are rated equal otherwise.
      var assistMatcher = leftRightNodePlacer.CreateFromSketchComparer();
      var childMatcher = nodePlacer is IFromSketchNodePlacer
        ? ((IFromSketchNodePlacer)nodePlacer).CreateFromSketchComparer()
        : null;
      return CreateCompoundComparer(assistMatcher, childMatcher);
    }

    /// <summary>
    /// Creates a comparer for the outgoing edges of a local root that orders the edges to assistant children before
    /// all other edges. Edges to assistant children are compared with the first given comparator, all other edges
    /// with the second one.
    /// </summary>
    /// <param name="assistantComparator">a comparator for <b>edges</b> of the assistant children. If parameter is <code>null</code> these edges are considered equal</param>
    /// <param name="childComparator">a comparator for <b>edges</b> of the remaining children. If parameter is <code>null</code> these edges are considered equal</param>
    public static IComparer<object> CreateCompoundComparer(IComparer<object> assistantComparator, IComparer<object> childComparator)
    {
      return new CompoundEdgeComparer(assistantComparator, childComparator);
    }

    /// <summary>
    /// Puts assistant edges first, then orders each group with its own comparer; a null comparer
    /// rates its group as equal.
    /// </summary>
    private sealed class CompoundEdgeComparer : IComparer<object>
    {
      private readonly IComparer<object> assistantComparer;
      private readonly IComparer<object> childComparer;

      public CompoundEdgeComparer(IComparer<object> assistantComparer, IComparer<object> childComparer)
      {
        this.assistantComparer = assistantComparer;
        this.childComparer = childComparer;
      }

      /// <inherit />
      public int Compare(object edge1, object edge2)
      {
        var edge = (Edge)edge1;
        var targetEdge = (Edge)edge2;
        // The map is looked up on every compare; if it is missing, no edge counts as an assistant.
        var specialChildDp = edge.Graph.GetDataProvider(AssistantNodePlacer.AssistantNodeDpKey);
        var specialChild1 = specialChildDp != null && specialChildDp.GetBool(edge.Target);
        var specialChild2 = specialChildDp != null && specialChildDp.GetBool(targetEdge.Target);
        if (specialChild1 != specialChild2)
        {
          // An assistant edge always sorts before a non-assistant edge.
          return specialChild1 ? -1 : 1;
        }
        if (specialChild1 && specialChild2)
          return assistantComparer != null ? assistantComparer.Compare(edge, targetEdge) : 0;
        return childComparer != null ? childComparer.Compare(edge, targetEdge) : 0;
      }
    }

    private sealed class NullEdgeComparer : IComparer<object>
    {
      public int Compare(object edge1, object edge2)
      {
        return 0;
      }
    }
  }
}

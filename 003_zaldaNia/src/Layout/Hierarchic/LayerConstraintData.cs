using System;
using System.Collections.Generic;
using System.Linq;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Layout;

namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Allows for specifying layering constraints for nodes.
  /// These constraints will influence the layer assignment phase performed by the <see cref="HierarchicLayout"/>.
  /// </summary>
  /// <remarks>
  /// Although the order of the constraints was taken into account while computing the grid positions of the
  /// nodes, this order might be violated when (also) using incremental hints for nodes.
  /// These incremental hints may not respect the order of layer constraints (see <see cref="IIncrementalHintsFactory"/>),
  /// since the nodes may be positioned directly next to already placed nodes.
  /// </remarks>
  /// <seealso cref="HierarchicLayout"/>
  public class LayerConstraintData : LayoutData
  {
    /// <summary>
    /// Constraints are stored in call order and replayed into the factory in that same order when
    /// the layout runs.
    /// </summary>
    private readonly List<IConstraint> constraints = new List<IConstraint>();

    /// <summary>
    /// Specifies that the <see cref="belowNode"/> should be placed in a layer that is below the layer
    /// of <see cref="referenceNode"/>, with at least <see cref="minDistance"/> being between them.
    /// </summary>
    /// <seealso cref="ILayerConstraintFactory.AddPlaceNodeBelowConstraint(object,object,int,int)"/>
    public void PlaceBelow([NotNull] INode referenceNode, [NotNull] INode belowNode, int minDistance = 1, int weight = 0)
    {
      if (referenceNode == null)
      {
        throw new ArgumentNullException("referenceNode");
      }
      if (belowNode == null)
      {
        throw new ArgumentNullException("belowNode");
      }
      constraints.Add(new PlaceBelowConstraint(referenceNode, belowNode, minDistance, weight));
    }

    /// <summary>
    /// Specifies that the <see cref="aboveNode"/> should be placed in a layer that is above the layer
    /// of <see cref="referenceNode"/>, with at least <see cref="minDistance"/> being between them.
    /// </summary>
    /// <seealso cref="ILayerConstraintFactory.AddPlaceNodeBelowConstraint(object,object,int,int)"/>
    public void PlaceAbove([NotNull] INode referenceNode, [NotNull] INode aboveNode, int minDistance = 1, int weight = 0)
    {
      if (referenceNode == null)
      {
        throw new ArgumentNullException("referenceNode");
      }
      if (aboveNode == null)
      {
        throw new ArgumentNullException("aboveNode");
      }
      // Above is expressed as below with the two nodes swapped: aboveNode becomes the reference
      // and referenceNode the node below it.
      constraints.Add(new PlaceBelowConstraint(aboveNode, referenceNode, minDistance, weight));
    }

    /// <summary>
    /// Specifies that the <see cref="sameLayerNode"/> should be placed in the same layer as the <see cref="referenceNode"/>.
    /// </summary>
    /// <seealso cref="ILayerConstraintFactory.AddPlaceNodeInSameLayerConstraint"/>
    public void PlaceInSameLayer([NotNull] INode referenceNode, [NotNull] INode sameLayerNode)
    {
      if (referenceNode == null)
      {
        throw new ArgumentNullException("referenceNode");
      }
      if (sameLayerNode == null)
      {
        throw new ArgumentNullException("sameLayerNode");
      }
      constraints.Add(new PlaceInSameLayerConstraint(referenceNode, sameLayerNode));
    }

    /// <summary>
    /// Specifies that the <see cref="node"/> should be placed on the top-most layer of the layout.
    /// </summary>
    /// <seealso cref="ILayerConstraintFactory.AddPlaceNodeAtTopConstraint"/>
    public void PlaceAtTop([NotNull] INode node)
    {
      if (node == null)
      {
        throw new ArgumentNullException("node");
      }
      constraints.Add(new PlaceAtTopConstraint(node));
    }

    /// <summary>
    /// Specifies that the <see cref="node"/> should be placed on the bottom-most layer of the layout.
    /// </summary>
    /// <seealso cref="ILayerConstraintFactory.AddPlaceNodeAtBottomConstraint"/>
    public void PlaceAtBottom([NotNull] INode node)
    {
      if (node == null)
      {
        throw new ArgumentNullException("node");
      }
      constraints.Add(new PlaceAtBottomConstraint(node));
    }

    /// <summary>
    /// Removes all constraints specified with this <see cref="LayerConstraintData"/> instance.
    /// </summary>
    public void ClearConstraints()
    {
      constraints.Clear();
    }

    interface IConstraint
    {
      void Apply([NotNull] ILayerConstraintFactory factory);
    }

    class PlaceAtBottomConstraint : IConstraint
    {
      private readonly INode node;
      public PlaceAtBottomConstraint([NotNull] INode node)
      {
        this.node = node;
      }

      public void Apply([NotNull] ILayerConstraintFactory factory)
      {
        factory.AddPlaceNodeAtBottomConstraint(node);
      }
    }

    class PlaceAtTopConstraint : IConstraint
    {
      private readonly INode node;
      public PlaceAtTopConstraint([NotNull] INode node)
      {
        this.node = node;
      }

      public void Apply([NotNull] ILayerConstraintFactory factory)
      {
        factory.AddPlaceNodeAtTopConstraint(node);
      }
    }

    class PlaceInSameLayerConstraint : IConstraint
    {
      private readonly INode referenceNode;
      private readonly INode sameLayerNode;

      public PlaceInSameLayerConstraint([NotNull] INode referenceNode, [NotNull] INode sameLayerNode)
      {
        this.sameLayerNode = sameLayerNode;
        this.referenceNode = referenceNode;
      }

      public void Apply([NotNull] ILayerConstraintFactory factory)
      {
        factory.AddPlaceNodeInSameLayerConstraint(referenceNode, sameLayerNode);
      }
    }

    class PlaceBelowConstraint : IConstraint
    {
      private INode referenceNode;
      private INode belowNode;
      private int minDistance;
      private int weight;

      public PlaceBelowConstraint([NotNull] INode referenceNode, [NotNull] INode belowNode, int minDistance, int weight)
      {
        this.referenceNode = referenceNode;
        this.belowNode = belowNode;
        this.minDistance = minDistance;
        this.weight = weight;
      }

      public void Apply([NotNull] ILayerConstraintFactory factory)
      {
        factory.AddPlaceNodeBelowConstraint(referenceNode, belowNode, minDistance, weight);
      }
    }

    /// <summary>
    /// Orders items by their mapped priority in ascending order; items without a priority sort
    /// after all items with one, so the scan in Apply can stop at the first null.
    /// </summary>
    private class ComparerObject<T> : IComparer<object> where T : class
    {
      private readonly IMapper<T, IComparable> mapper;

      public ComparerObject([NotNull] IMapper<T, IComparable> mapper)
      {
        this.mapper = mapper;
      }

      /// <summary>
      /// A non-null priority is compared only with another non-null one, so every priority must
      /// accept the other's type in CompareTo.
      /// </summary>
      public int Compare(object item1, object item2)
      {
        IComparable priority1 = mapper[item1 as T];
        IComparable priority2 = mapper[item2 as T];
        if (priority1 == null && priority2 == null)
        {
          return 0;
        }
        if (priority1 == null)
        {
          return 1;
        }
        if (priority2 == null)
        {
          return -1;
        }
        return priority1.CompareTo(priority2);
      }
    }

    private ItemMapping<INode, IComparable> nodeComparables;

    /// <summary>
    /// The ordering of the nodes is given here using sorting by the comparable objects.
    /// </summary>
    [NotNull]
    public ItemMapping<INode, IComparable> NodeComparables
    {
      get
      {
        if (nodeComparables == null)
        {
          nodeComparables = new ItemMapping<INode, IComparable>();
        }
        return nodeComparables;
      }
      set { nodeComparables = value; }
    }

    protected internal override void Apply(LayoutGraphAdapter layoutGraphAdapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
    {
      // Nothing is registered when there are no explicit constraints and the comparables were
      // never touched, leaving the layering unconstrained.
      if (constraints.Count == 0 && nodeComparables == null)
      {
        return;
      }

      // A factory is still needed when another layout type is passed, so a temporary
      // HierarchicLayout supplies one; only its memento is used afterwards.
      HierarchicLayout hLayout = layout is HierarchicLayout ? (HierarchicLayout)layout : new HierarchicLayout();
      ILayerConstraintFactory layerConstraints = hLayout.CreateLayerConstraintFactory(null);

      foreach (var constraint in constraints)
      {
        constraint.Apply(layerConstraints);
      }


      IGraph graph = layoutGraphAdapter.AdaptedGraph;
      {
        int numNodes = graph.Nodes.Count;
        // An empty graph skips the sorting, but the explicit constraints are still registered
        // below.
        IMapper<INode, IComparable> nodeOrderMapper = nodeComparables != null ? nodeComparables.ProvideMapper(layoutGraphAdapter, layout) : null;
        if (nodeOrderMapper != null && numNodes > 0)
        {

          INode[] nodes = graph.Nodes.ToArray();
          Array.Sort(nodes, new ComparerObject<INode>(nodeOrderMapper));
          int i = 0;
          List<INode> lastNodes = new List<INode>();
          List<INode> currentNodes = new List<INode>();
          IComparable lastPriority = null;
          // Groups the sorted nodes by equal priority and places each node below every node of the
          // previous group. Example: priorities 1, 1, 2, 3 give nodes A, B, C, D; C goes below A
          // and B, and D goes below C only. Equal priorities add no constraint between themselves.
          while (i < numNodes)
          {
            INode node = nodes[i++];
            IComparable priority = nodeOrderMapper[node];
            if (priority == null)
            {
              // Null priorities sort last, so the first null means no remaining node has a
              // priority.
              break;
            }
            // The group changes only when the priority strictly increases; after sorting, any
            // other result means the priority is equal.
            if (lastPriority != null && priority.CompareTo(lastPriority) > 0)
            {
              lastNodes = currentNodes;
              currentNodes = new List<INode>();
            }
            lastPriority = priority;
            currentNodes.Add(node);
            foreach (INode lastNode in lastNodes)
            {
              layerConstraints.AddPlaceNodeBelowConstraint(lastNode, node);
            }
          }
        }
      }
      // The memento is registered even if only explicit constraints were added, so both sources
      // reach the layout together.
      LayoutData.SetupConstant(layoutGraphAdapter, HierarchicLayout.LayerConstraintsMementoDpKey, layerConstraints.Memento);
    }
  }
}

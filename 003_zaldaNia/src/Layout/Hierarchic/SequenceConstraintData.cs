using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Allows for specifying sequence constraints between graph elements that the <see cref="HierarchicLayout"/> will take into account.
  /// </summary>
  /// <remarks>
  /// Sequence constraints can be specified between nodes or edges, as well as between nodes and edges.
  /// </remarks>
  /// <seealso cref="HierarchicLayout"/>
  public class SequenceConstraintData : LayoutData
  {
    private readonly List<Constraint> constraints = new List<Constraint>();
    private ItemMapping<IModelItem, IComparable> itemMapping;

    /// <summary>
    /// Specifies that <see cref="IModelItem"/> <see cref="item"/> should be placed before <see cref="beforeItem"/>.
    /// If both items are at the top or bottom of a group node hierarchy, this constraint will be added between those items.
    /// </summary>
    /// <seealso cref="ISequenceConstraintFactory.AddPlaceBeforeConstraint"/>
    public void PlaceBefore([NotNull] IModelItem item, [NotNull] IModelItem beforeItem)
    {
      // The constraint is stored as (first, second), so here beforeItem is stored first and item
      // after it.
      constraints.Add(new Constraint(beforeItem, item));
    }

    /// <summary>
    /// Specifies that <see cref="IModelItem"/> <see cref="item"/> should be placed after <see cref="afterItem"/>.
    /// If both items are at the top or bottom of a group node hierarchy, this constraint will be added between those items.
    /// </summary>
    /// <seealso cref="ISequenceConstraintFactory.AddPlaceAfterConstraint"/>
    public void PlaceAfter([NotNull] IModelItem item, [NotNull] IModelItem afterItem)
    {
      // Stored as (item, afterItem), so item comes first in the sequence.
      constraints.Add(new Constraint(item, afterItem));
    }

    /// <summary>
    /// Specifies that <see cref="IModelItem"/> <see cref="item"/> should be placed at the head of a sequence.
    /// Since there may be multiple items at the head of one sequences, the final ordering will depend on 
    /// the order in which the constraints are added.
    /// </summary>
    /// <seealso cref="ISequenceConstraintFactory.AddPlaceAtHeadConstraint"/>
    public void PlaceAtHead([NotNull] IModelItem item)
    {
      // A null second element marks a head constraint, which Apply tests before the tail case.
      constraints.Add(new Constraint(item, null));
    }

    /// <summary>
    /// Specifies that <see cref="IModelItem"/> <see cref="item"/> should be placed at the tail of a sequence.
    /// Since there may be multiple items at the tail of one sequences, the final ordering will depend on 
    /// the order in which the constraints are added.
    /// </summary>
    /// <seealso cref="ISequenceConstraintFactory.AddPlaceAtTailConstraint"/>
    public void PlaceAtTail([NotNull] IModelItem item)
    {
      // A null first element marks a tail constraint.
      constraints.Add(new Constraint(null, item));
    }

    /// <summary>
    /// Removes all constraints specified with this <see cref="SequenceConstraintData"/> instance.
    /// </summary>
    public void ClearConstraints()
    {
      constraints.Clear();
    }

    /// <summary>
    /// The ordering of the nodes and edges is given here using sorting by the comparable objects.
    /// </summary>
    /// <seealso cref="HierarchicLayout.SequenceMemento"/>
    [NotNull]
    public ItemMapping<IModelItem, IComparable> ItemComparables
    {
      get
      {
        if (itemMapping == null)
        {
          itemMapping = new ItemMapping<IModelItem, IComparable>();
        }
        return itemMapping;
      }
      set { itemMapping = value; }
    }

    protected internal override void Apply(LayoutGraphAdapter layoutGraphAdapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
    {
      // Nothing is registered when there are no explicit constraints and the comparables were
      // never touched.
      if (constraints.Count == 0 && itemMapping == null)
      {
        return;
      }

      // A temporary HierarchicLayout supplies the factory when another layout type is passed; only
      // its memento is kept.
      HierarchicLayout hLayout = layout is HierarchicLayout ? (HierarchicLayout)layout : new HierarchicLayout();
      ISequenceConstraintFactory sequenceConstraints = hLayout.CreateSequenceConstraintFactory(null);

      // Constraints are replayed in insertion order, which decides the order among several items
      // at the head or the tail.
      foreach (Constraint constraint in constraints)
      {
        // The second element is checked first, so a constraint with both elements null would be
        // sent as a head constraint with a null item.
        if (constraint.ItemAfter == null)
        {
          sequenceConstraints.AddPlaceAtHeadConstraint(constraint.ItemBefore);
        }
        else if (constraint.ItemBefore == null)
        {
          sequenceConstraints.AddPlaceAtTailConstraint(constraint.ItemAfter);
        }
        else
        {
          sequenceConstraints.AddPlaceAfterConstraint(constraint.ItemBefore, constraint.ItemAfter);
        }
      }

      IGraph graph = layoutGraphAdapter.AdaptedGraph;
      {
        int numNodesEdges = graph.Nodes.Count + graph.Edges.Count;
        IMapper<IModelItem, IComparable> itemOrderMapper = itemMapping != null ? itemMapping.ProvideMapper(layoutGraphAdapter, layout) : null;
        if (itemOrderMapper != null && numNodesEdges > 0)
        {
          
          // Nodes and edges share one array so that a single priority sequence can order both
          // kinds of item against each other.
          var nodesEdges = new IModelItem[numNodesEdges];
          {
            int i = 0;
            foreach (INode node in graph.Nodes)
            {
              nodesEdges[i++] = node;
            }
            foreach (IEdge edge in graph.Edges)
            {
              nodesEdges[i++] = edge;
            }
          }
          Array.Sort(nodesEdges, new ComparerObject<IModelItem>(itemOrderMapper));

          int j = 0;
          List<IModelItem> lastItems = new List<IModelItem>();
          List<IModelItem> currentItems = new List<IModelItem>();
          IComparable lastPriority = null;
          // Items with equal priority form a group, and each item is placed after every item of
          // the previous group. Example: priorities 1, 2, 2 give items X, Y, Z; Y and Z each come
          // after X, with no constraint between Y and Z.
          while (j < numNodesEdges)
          {
            IModelItem n = nodesEdges[j++];
            IComparable priority = itemOrderMapper[n];
            if (priority == null)
            {
              // Null priorities sort last, so no later item carries a priority.
              break;
            }
            if (lastPriority != null && priority.CompareTo(lastPriority) > 0)
            {
              lastItems = currentItems;
              currentItems = new List<IModelItem>();
            }
            lastPriority = priority;
            currentItems.Add(n);
            foreach (IModelItem lastItem in lastItems)
            {
              sequenceConstraints.AddPlaceAfterConstraint(lastItem, n);
            }
          }
        }
      }
      LayoutData.SetupConstant(layoutGraphAdapter, HierarchicLayout.SequenceConstraintsMementoDpKey, sequenceConstraints.Memento);
    }

    private class Constraint
    {
      private IModelItem before;
      private IModelItem after;

      public Constraint(IModelItem before, IModelItem after)
      {
        ItemBefore = before;
        ItemAfter = after;
      }

      public IModelItem ItemBefore
      {
        get
        {
          return before;
        }
        private set
        {
          before = value;
        }
      }

      public IModelItem ItemAfter
      {
        get
        {
          return after;
        }
        private set
        {
          after = value;
        }
      }
    }

    /// <summary>
    /// Same ordering as the layer comparer: ascending by priority, with items lacking a priority
    /// placed last.
    /// </summary>
    private class ComparerObject<T> : IComparer<object> where T : class
    {
      private readonly IMapper<T, IComparable> mapper;

      public ComparerObject(IMapper<T, IComparable> mapper)
      {
        this.mapper = mapper;
      }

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
  }
}

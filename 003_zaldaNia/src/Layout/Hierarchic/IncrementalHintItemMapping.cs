using System;
using System.Linq;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Layout;

namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Stores per-item incremental hints for the <see cref="HierarchicLayout"/>.
  /// </summary>
  /// <seealso cref="HierarchicLayout.IncrementalHintsDpKey"/>
  /// <seealso cref="HierarchicLayout.CreateIncrementalHintsFactory"/>
  public sealed class IncrementalHintItemMapping : ContextItemMapping<IModelItem, Object, IIncrementalHintsFactory>
  {
    private ItemCollection<INode> incrementalLayeringNodes;
    private ItemCollection<IModelItem> incrementalSequencingItems;

    /// <summary>
    /// Specifies the collection of <see cref="INode">nodes</see> that are to be preferably placed in the layer
    /// that is next to the layer of already placed neighbors.
    /// </summary>
    /// <seealso cref="IIncrementalHintsFactory.CreateLayerIncrementallyHint"/>
    /// <seealso cref="HierarchicLayout.LayerIncrementallyMemento"/>
    [NotNull]
    public ItemCollection<INode> IncrementalLayeringNodes
    {
      get
      {
        if (incrementalLayeringNodes == null)
        {
          incrementalLayeringNodes = new ItemCollection<INode>();
        }
        return incrementalLayeringNodes;
      }
      set { incrementalLayeringNodes = value; }
    }

    /// <summary>
    /// Specifies the collection of <see cref="IModelItem">items</see> that are to be placed as near as possible
    /// to the position next to the incremental neighbor in the crossing reduction phase.
    /// </summary>
    /// <seealso cref="IIncrementalHintsFactory.CreateSequenceIncrementallyHint"/>
    /// <seealso cref="HierarchicLayout.SequenceIncrementallyMemento"/>
    [NotNull]
    public ItemCollection<IModelItem> IncrementalSequencingItems
    {
      get
      {
        if (incrementalSequencingItems == null)
        {
          incrementalSequencingItems = new ItemCollection<IModelItem>();
        }
        return incrementalSequencingItems;
      }
      set { incrementalSequencingItems = value; }
    }

    /// <summary>
    /// Builds the hint mapper, preferring a mapper supplied through the base mapping so that
    /// explicit per-item hints override both collections below.
    /// </summary>
    public override IMapper<IModelItem, object> ProvideMapper(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, IIncrementalHintsFactory hintsFactory)
    {
      IMapper<IModelItem, object> baseMapper = base.ProvideMapper(adapter, layout, hintsFactory);
      if (baseMapper != null)
      {
        return baseMapper;
      }
      // Returns null when neither collection was ever read or assigned, so no hint data is
      // registered at all.
      if (incrementalLayeringNodes == null && incrementalSequencingItems == null)
      {
        return null;
      }

      IMapper<IModelItem, object> mapper = new DictionaryMapper<IModelItem, object>();

      IMapper<INode, bool> layeringNodesMapper = incrementalLayeringNodes == null ? null : incrementalLayeringNodes.ProvideMapper(adapter, layout);
      if (layeringNodesMapper != null)
      {
        // Only nodes of the adapted graph are visited; items in the collection that are not in
        // that graph get no hint.
        foreach (INode node in adapter.AdaptedGraph.Nodes.Where(delegate(INode inode) { return layeringNodesMapper[inode]; }))
        {
          mapper[node] = hintsFactory.CreateLayerIncrementallyHint(node);
        }
      }

      // Sequencing runs after layering, so a node in both collections ends up with the sequence
      // hint, since the later write replaces the earlier one.
      IMapper<IModelItem, bool> sequencingItemsMapper = incrementalSequencingItems == null ? null : incrementalSequencingItems.ProvideMapper(adapter, layout);
      if (sequencingItemsMapper != null)
      {
        foreach (INode node in adapter.AdaptedGraph.Nodes.Where(delegate(INode inode) { return sequencingItemsMapper[inode]; }))
        {
          mapper[node] = hintsFactory.CreateSequenceIncrementallyHint(node);
        }
        // Edges are scanned with the same mapper as nodes, because the collection holds model
        // items of either kind.
        foreach (IEdge edge in adapter.AdaptedGraph.Edges.Where(delegate(IEdge iedge) { return sequencingItemsMapper[iedge]; }))
        {
          mapper[edge] = hintsFactory.CreateSequenceIncrementallyHint(edge);
        }
      }

      // May be an empty mapper if the collections matched nothing, which still counts as hint data
      // being supplied.
      return mapper;
    }
  }
}

using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;

namespace zaldaNia.Layout.Grouping
{
	/// <summary>
	/// Layout stage that removes all <see cref="GroupingKeys.GroupDpKey">group nodes</see> from the processed
	/// graph and applies the <see cref="RecursiveGroupLayout"/>.
	/// </summary>
	/// <seealso cref="HidingEmptyGroupNodes"/>  
	/// <seealso cref="HideGroupNodes"/>  
	/// <seealso cref="UnhideGroupNodes"/>
	public class HideGroupsStage : LayoutStageBase
	{
	  /// <summary> 
	  /// Initializes a new instance of the HideGroupsStage class.
	  /// Creates an instance of this class using the given layout core.
	  /// </summary>
	  /// <param name="coreLayouter">
	  /// the <see cref="ILayoutAlgorithm"/> that is called in <see cref="ApplyLayout(LayoutGraph)"/>.
	  /// </param>
	  public HideGroupsStage(ILayoutAlgorithm coreLayouter=null) : base(null)
		{
            // The stage owns its own recursive group layout; ConsiderEmptyGroups starts true,
            // which makes HidingEmptyGroupNodes default to true.
            recursiveGroupLayout = new RecursiveGroupLayout();
            recursiveGroupLayout.ConsiderEmptyGroups = true;
            CoreLayout = coreLayouter;
		}

	  /// <summary>
	  /// Gets/Sets whether or not group nodes that are empty, i.e. that do not have any child nodes, take part in the layout.
	  /// </summary>
	  /// <remarks>
	  /// If this property is set to <code>true</code> the hider removes group nodes in any case, i.e. empty and
	  /// non-empty group nodes are removed. However, if empty group nodes are present in the graph and this property is set to
	  /// <code>false</code> empty group nodes will not be considered in the core layout and will not influence the spacing between
	  /// nodes as they would if HidingEmptyGroupNodes were <code>true</code>. The default is <code>true</code>.
	  /// </remarks>   
	  public virtual bool HidingEmptyGroupNodes
	  {
		get
		{
		  // HidingEmptyGroupNodes keeps no field of its own and only forwards to the recursive
		  // group layout, so both always agree.
		  return recursiveGroupLayout.ConsiderEmptyGroups;
		}
		set
		{
		  recursiveGroupLayout.ConsiderEmptyGroups = value;
		}
	  }


	  /// <summary> 
	  /// Hides all <see cref="GroupingKeys.GroupDpKey">group nodes</see> in the given graph.
	  /// </summary>
	  /// <remarks> 
	  /// In addition, the data providers under keys <see cref="GroupingKeys.GroupDpKey"/>,
	  /// <see cref="GroupingKeys.NodeIdDpKey"/> and <see cref="GroupingKeys.ParentNodeIdDpKey"/> are temporarily
	  /// removed from the graph.
	  /// Note that it is recommended to call the method <see cref="ApplyLayout(LayoutGraph)"/>.
	  /// </remarks>
	  /// <param name="graph">the graph to process.</param>
	  public virtual void HideGroupNodes(LayoutGraph graph)
	  {
		// Hiding must come before the providers are removed, because HideGroupNodesInternal reads
		// the group, node ID and parent ID providers from the graph.
		HideGroupNodesInternal(graph);
		PrepareGroupDataProviders(graph);
	  }

	  /// <summary> 
	  /// Unhides all previously hidden <see cref="GroupingKeys.GroupDpKey">group nodes</see> in the given
	  /// graph and applies the group layout.
	  /// </summary>
	  /// <remarks>
	  /// Note that it is recommended to call the method <see cref="ApplyLayout(LayoutGraph)"/>.
	  /// </remarks>
	  /// <param name="graph">the graph to unhide all previously hidden group nodes in.</param>
	  public virtual void UnhideGroupNodes(LayoutGraph graph)
	  {
		// This runs in the reverse order of HideGroupNodes: the providers go back first so the
		// recursive group layout applied during unhiding can see group structure again.
		RestoreGroupDataProviders(graph);
		UnhideGroupNodesInternal();
	  }

	  /// <summary> 
	  /// Hides all <see cref="GroupingKeys.GroupDpKey">group nodes</see> in the given graph.
	  /// </summary>
	  /// <param name="internalGraph">the graph to process.</param>
	  internal virtual void HideGroupNodesInternal(Graph internalGraph)
	  {
		// Without a group provider no node is hidden and no hider is created, so a later unhide
		// does nothing.
		IDataProvider dp = internalGraph.GetDataProvider(GroupingKeys.GroupDpKey);
		if (dp != null)
		{
		  bool hideEmptyGroups = HidingEmptyGroupNodes;
		  HashSet nonEmptyGroupIDs = new HashSet();

		  // if we are allowed to hide empty group nodes we can skip the check for empty group nodes
		  if (!hideEmptyGroups)
		  {
			// Each node's parent ID is collected; a group counts as non-empty exactly when its ID
			// appears as some node's parent ID.
			IDataProvider parentIdDp = internalGraph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
			INodeCursor nc = internalGraph.GetNodeCursor();
			while (nc.Ok)
			{
			  // TryAdd drops duplicates, so a parent with many children is stored once. Nodes
			  // without a parent add whatever the provider returns for them.
			  nonEmptyGroupIDs.TryAdd(parentIdDp.Get(nc.Node));
			  nc.Next();
			}
		  }

		  // A new hider is created on every call, so an earlier hider that was never unhidden is
		  // replaced and its hidden nodes are no longer tracked here.
		  layoutGraphHider = new LayoutGraphHider(internalGraph);
		  IDataProvider idDp = internalGraph.GetDataProvider(GroupingKeys.NodeIdDpKey);
		  INodeCursor nodes = internalGraph.GetNodeCursor();
		  while (nodes.Ok)
		  {
			Node node = nodes.Node;
			if (dp.GetBool(node))
			{
			  // When empty groups may be hidden, every group is hidden; otherwise only groups
			  // known to have children are, and empty groups stay for the core layout.
			  if (hideEmptyGroups || nonEmptyGroupIDs.Contains(idDp.Get(node)))
			  {
				layoutGraphHider.Hide(node);
			  }
			}
			nodes.Next();
		  }
		}
	  }

	  /// <summary> 
	  /// Unhides all previously hidden <see cref="GroupingKeys.GroupDpKey">group nodes</see> in the graph of
	  /// the hider and applies this algorithm's group layout.
	  /// </summary>
	  internal virtual void UnhideGroupNodesInternal()
	  {
		// Unhiding without an earlier hide, or a second time, does nothing because the hider is
		// null.
		if (layoutGraphHider != null)
		{
		  // unhides the nodes
		  layoutGraphHider.UnhideAll();

		  // apply the recursive group layout
		  recursiveGroupLayout.ApplyLayout((LayoutGraph)layoutGraphHider.Graph);

		  // The hider is cleared so the same hidden set cannot be restored or laid out twice.
		  layoutGraphHider = null;
		}
	  }

	  /// <summary>
	  /// Gets or sets the group bounds calculator to use.
	  /// </summary>
	  public virtual IGroupBoundsCalculator GroupBoundsCalculator
	  {
		get
		{
		  return recursiveGroupLayout.GroupBoundsCalculator;
		}
		set
		{
		  recursiveGroupLayout.GroupBoundsCalculator = value;
		}
	  }

	  /// <summary> 
	  /// Removes group node related data providers from the graph.
	  /// </summary>
	  /// <remarks> 
	  /// Note that the
	  /// data providers will be permanently removed to ensure that no other algorithm will
	  /// consider the removed graph elements. Thus, these data providers must be restored in subsequent
	  /// layout stages. Alternatively, all data providers can be restored afterwards via
	  /// the following code:
	  /// <code class="prettyprint">
	  /// graph.AddDataProvider(GroupingKeys.GroupDpKey, groupDP);
	  /// graph.AddDataProvider(GroupingKeys.NodeIdDpKey, nodeIdDP);
	  /// graph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, parentNodeDP);
	  /// groupDP = nodeIdDP = parentNodeDP = null;
	  /// </code>
	  /// </remarks>
	  /// <param name="graph">the graph to remove the data providers from.</param>
	  internal virtual void PrepareGroupDataProviders(Graph graph)
	  {
		// The providers are kept in fields so RestoreGroupDataProviders can put back exactly what
		// was removed; a second call before restoring overwrites them.
		groupDP = graph.GetDataProvider(GroupingKeys.GroupDpKey);
		nodeIdDP = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
		parentNodeDP = graph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
		if (groupDP != null)
		{
		  graph.RemoveDataProvider(GroupingKeys.GroupDpKey);
		}
		if (nodeIdDP != null)
		{
		  graph.RemoveDataProvider(GroupingKeys.NodeIdDpKey);
		}
		if (parentNodeDP != null)
		{
		  graph.RemoveDataProvider(GroupingKeys.ParentNodeIdDpKey);
		}
	  }
  
	  /// <summary> Restores group node related data providers.
	  /// </summary>
	  /// <remarks> 
	  /// The data providers are affected that were removed via
	  /// <see cref="PrepareGroupDataProviders(Graph)">PrepareGroupDataProviders(Graph)</see>
	  /// .
	  /// </remarks>
	  /// <param name="graph">the graph to restore the data providers in.</param>
	  internal virtual void RestoreGroupDataProviders(Graph graph)
	  {
		if (groupDP != null)
		{
		  graph.AddDataProvider(GroupingKeys.GroupDpKey, groupDP);
		}
		if (nodeIdDP != null)
		{
		  graph.AddDataProvider(GroupingKeys.NodeIdDpKey, nodeIdDP);
		}
		if (parentNodeDP != null)
		{
		  graph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, parentNodeDP);
		}
		// The fields are cleared so a repeated restore cannot add the same providers again.
		groupDP = null;
		nodeIdDP = null;
		parentNodeDP = null;
	  }

	  public override void ApplyLayout(LayoutGraph graph)
	  {
		// With no core layout the graph is left untouched: groups are not hidden and no group
		// layout runs.
		if (CoreLayout == null)
		{
		  return;
		}
            
		// Groups and their providers are removed while the core layout runs, so it sees only the
		// non-group nodes; restoring the providers before unhiding lets the group layout work on
		// the full structure.
		HideGroupNodesInternal(graph);
		PrepareGroupDataProviders(graph);
            
		CoreLayout.ApplyLayout(graph);
            
		RestoreGroupDataProviders(graph);
		UnhideGroupNodesInternal();
	  }
	  private LayoutGraphHider layoutGraphHider;
	  private IDataProvider groupDP;
	  private IDataProvider nodeIdDP;
	  private IDataProvider parentNodeDP;
      private RecursiveGroupLayout recursiveGroupLayout;
    }
}

using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout.Labeling
{
	/// <summary>
	/// <para>
	/// Base algorithm for the different label layout algorithms.
	/// </para>
	/// <para>
	/// This algorithm is a <see cref="T:zaldaNia.Layout.LayoutStageBase"/> implementation and there implements the
	/// <see cref="T:zaldaNia.Layout.ILayoutAlgorithm"/> API. Therefore all node/edge layout information is taken from and applied
	/// to the <see cref="T:zaldaNia.Layout.LayoutGraph"/> instance given as an argument to <see cref="M:zaldaNia.Layout.Labeling.LabelingBase.ApplyLayout(zaldaNia.Layout.LayoutGraph)"/>.
	/// </para>
	/// <para>
	/// This class is abstract. Actual labeling algorithms extend this class by
	/// implementing the Label method. The Label method is called by
	/// <see cref="M:zaldaNia.Layout.Labeling.LabelingBase.ApplyLayout(zaldaNia.Layout.LayoutGraph)"/>. The Label method assigns a
	/// placement to all labels considering the fact that no label can overlap
	/// one of the nodes and that preferred placement (e.g.
	/// <see cref="T:zaldaNia.Layout.Labeling.PreferredPlacementDescriptor"/>) are taken into account.
	/// </para>
	/// <para>
	/// The criterion which is used to select a specific candidate placement is defined
	/// via a <see cref="T:zaldaNia.Layout.Labeling.IProfitModel"/>. The default implementation of this model is <see cref="T:zaldaNia.Layout.Labeling.SimpleProfitModel"/>,
	/// this model takes into account the <see cref="M:zaldaNia.Layout.Labeling.LabelCandidate.GetDistanceToPreferredPlacementDescriptor"/>. By default the more a candidate
	/// correspond to the given preferred placement the more preferred this placement is used in the order
	/// calculation. Users can define their own profit models which define other orders.
	/// </para>
	/// </summary>
	public abstract class LabelingBase : LayoutStageBase
	{
		private IProfitModel profitModel;
		/// <summary> 
		/// Specifies whether or not edge overlaps should be removed.
		/// </summary>
		private bool removeEdgeOverlaps;
		/// <summary> 
		/// Specifies whether or not node overlaps should be removed.
		/// </summary>
		private bool removeNodeOverlaps;
		/// <summary> 
		/// Specifies whether or not labels may overlap edges that belong to
		/// the same edge group as their own edge.
		/// </summary>
		private bool edgeGroupOverlapAllowed;
		/// <summary> 
		/// Specifies whether or not remaining label overlaps should be reduced
		/// after the labeling.
		/// </summary>
		private bool reduceLabelOverlaps;
		/// <summary>
		/// Specifies whether or not labels lying inside their owner node are moved.
		/// </summary>
		private bool moveInternalNodeLabels;
		private bool placeNodeLabels = true;
		private bool placeEdgeLabels = true;
		private bool edgeCandidateOption;
		private object affectedLabelsKey;
		internal bool hasProfitModel;
		internal GroupingSupport groupingSupport;
		internal YList rects;
		internal bool storeRects;
		private bool autoFlipping;
		private IEdgeMap edge2MaxAllowedDistances;

		/// <summary>
		/// Data provider key that overrides the label model used to create
		/// the candidate placements of a label.
		/// </summary>
		public static readonly ILabelLayoutDpKey<object> LabelModelDpKey = new ILabelLayoutDpKey<object>(typeof(LabelingBase), "LabelModelDpKey");

		private static readonly NodeDpKey<bool> NodeSizeCheckedDpKey = new NodeDpKey<bool>(typeof (LabelingBase), "AbstractLabelingAlgorithmNodeSizeCheckedDpKey");

		private static readonly YOrientedRectangle[] TestLabelBoxes = new YOrientedRectangle[]
		{
			new YOrientedRectangle(15.0, 5.0, 30.0, 10.0, 1.0, 0.0),
			new YOrientedRectangle(-15.0, -15.0, 100.0, 30.0, 0.5, 0.5),
			new YOrientedRectangle(50.0, 90.0, 40.0, 15.0, 0.0, -1.0)
		};

		private static readonly INodeLayout TestNodeLayout = new NodeLayout(0.0, 0.0, 30.0, 30.0);

		internal const double Epsilon = 0.001;

		internal abstract void Label(LayoutGraph graph, CandidateProviderBase[] labels);

		/// <summary>
		/// The constructor of the class <see cref="T:zaldaNia.Layout.Labeling.LabelingBase"/>. Sets <see cref="T:zaldaNia.Layout.Labeling.SimpleProfitModel"/> as the used
		/// profit model.
		/// </summary>
		public LabelingBase() : base(null) 
		{
			profitModel = null;
			affectedLabelsKey = null;
			profitModel = new SimpleProfitModel();
		}

		/// <summary>
		/// This property determines the <see cref="T:zaldaNia.Layout.Labeling.IProfitModel"/> which should be used in the calculation.
		/// </summary>
		/// <remarks>
		/// For more detailed information see <see cref="T:zaldaNia.Layout.Labeling.IProfitModel"/>.
		/// </remarks>
		public virtual IProfitModel ProfitModel
		{
			get
			{
				return profitModel;
			}
			set
			{
				// hasProfitModel mirrors whether the model is non null, for subclasses that test
				// the flag instead of the field.
				profitModel = value;
				if (value == null)
				{
					hasProfitModel = false;
				}
				else
				{
					hasProfitModel = true;
				}
			}
		}

		/// <summary>
		/// Specifies whether or not labels lying inside their owner node are moved.
		/// <para>
		/// If this option is switched off (default), such labels
		/// are not moved by this algorithm.
		/// Users who want these labels to be considered as well should set this
		/// option to <see langword="true"/>. To this end, you may  
		/// use other label description mechanisms, for example
		/// <see cref="P:zaldaNia.Layout.Labeling.LabelingBase.AffectedLabelsDpKey"/> to mark internal labels you want to move.
		/// </para>
		/// </summary>
		public virtual bool MoveInternalNodeLabels
		{
			get
			{
				return moveInternalNodeLabels;
			}
			set
			{
				moveInternalNodeLabels = value;
			}
		}

		/// <summary>
		/// Enables or disables the reduction of label overlaps.
		/// <para>
		/// This is done in a postprocessing step after the actual
		/// labeling is done.
		/// </para>
		/// </summary>
		public virtual bool ReduceLabelOverlaps
		{
			get
			{
				return reduceLabelOverlaps;
			}
			set
			{
				reduceLabelOverlaps = value;
			}
		}

		/// <summary>
		/// Determines whether or not labels of all kind (edge and node labels)
		/// should be positioned in such a way that they do not overlap nodes of the
		/// graph.
		/// </summary>
		/// <remarks>
		/// Setting this property to <see langword="true"/> removes the candidate placements which overlap nodes
		/// from the calculation.
		/// </remarks>
		public virtual bool RemoveNodeOverlaps
		{
			get
			{
				return removeNodeOverlaps;
			}
			set
			{
				removeNodeOverlaps = value;
			}
		}

		/// <summary>
		/// Determines whether or not labels of all kind (edge and node labels)
		/// should be positioned in such a way that they do not overlap edges of the
		/// graph.
		/// </summary>
		/// <remarks>
		/// Setting this property to <see langword="true"/> removes the candidate placements which overlap edges
		/// from the calculation.
		/// </remarks>
		public virtual bool RemoveEdgeOverlaps
		{
			get
			{
				return removeEdgeOverlaps;
			}
			set
			{
				removeEdgeOverlaps = value;
			}
		}

		/// <summary>
		/// If true then Node labels will be considered.
		/// <para>
		/// If this option is switched off, labels on nodes
		/// are not moved by this algorithm. By default, it is switched on.
		/// </para>
		/// </summary>
		public virtual bool PlaceNodeLabels
		{
			get
			{
				return placeNodeLabels;
			}
			set
			{
				placeNodeLabels = value;
			}
		}

		/// <summary>
		/// If true then Edge labels will be considered.
		/// <para>
		/// If this option is switched off, labels on edges
		/// are not moved by this algorithm. By default, it is switched on.
		/// </para>
		/// </summary>
		public virtual bool PlaceEdgeLabels
		{
			get
			{
				return placeEdgeLabels;
			}
			set
			{
				placeEdgeLabels = value;
			}
		}

		/// <summary>
		/// Determines the data provider key that marks the labels which should be placed.
		/// <para>
		/// Labels for which the registered data provider yields <see langword="false"/>
		/// keep their current placement.
		/// </para>
		/// </summary>
		public virtual object AffectedLabelsDpKey
		{
			get
			{
				return affectedLabelsKey;
			}
			set
			{
				affectedLabelsKey = value;
			}
		}

		/// <summary>
		/// Determines whether or not automatic flipping is applied when the
		/// candidate placements of edge labels are created.
		/// </summary>
		public virtual bool AutoFlipping
		{
			get
			{
				return autoFlipping;
			}
			set
			{
				autoFlipping = value;
			}
		}

		/// <summary>
		/// Performs this layout algorithm on the provided graph.
		/// </summary>
		/// <remarks>
		/// Applies the label layout on the passed graph.
		/// If a CoreLayout is defined, it is applied prior
		/// to the label layout.
		/// </remarks>
		/// <param name="graph">The graph to be processed.</param>
		public override void ApplyLayout(LayoutGraph graph)
		{
			if (CoreLayout != null)
			{
				CoreLayout.ApplyLayout(graph);
			}
			// The label pass always runs after the core layout, so it works on the final node
			// positions and edge paths.
			Label(graph, (object) null);
		}

		private void CheckNodeSizes(LayoutGraph graph)
		{
			LayoutGraphUtilities.ValidateNodeSizes(graph);
		}

		/// <summary>
		/// Labels the given graph.
		/// </summary>
		///  <param name="graph">The graph whose labels should be layouted.</param>
		///  <param name="affectedLabelsDpKey">The key of an <see cref="T:zaldaNia.Algorithms.IDataProvider"/> that marks the labels
		/// which should be placed. If <paramref name="affectedLabelsDpKey"/> is <see langword="null"/> then the property
		/// <see cref="P:zaldaNia.Layout.Labeling.LabelingBase.AffectedLabelsDpKey"/> will be used instead.</param>
		public virtual void Label(LayoutGraph graph, object affectedLabelsDpKey = null)
		{
			// When the argument is null, the configured AffectedLabelsDpKey is used. If that is
			// null as well, the provider lookup decides which labels are affected.
			if (affectedLabelsDpKey == null) 
			{
				affectedLabelsDpKey = affectedLabelsKey;
			}
			LabelImpl(graph, graph.GetDataProvider(affectedLabelsDpKey));
		}

		private void LabelImpl(LayoutGraph graph, IDataProvider selection)
		{
			// The size check is skipped when the graph carries the node size checked provider.
			if (graph.GetDataProvider(NodeSizeCheckedDpKey) == null)
			{
				CheckNodeSizes(graph);
			}
			try
			{
				// Grouping support is built only when group information is registered. It is
				// disposed of in finally, even when labeling or an abort throws.
				if (graph.GetDataProvider(GroupingKeys.GroupDpKey) != null)
				{
					groupingSupport = new GroupingSupport(graph);
				}
				CandidateProviderBase[] labels = CreateCandidateProviders(graph, selection);
				Label(graph, labels);
				// Candidates are stored before the post processing step, so Rects reflects the
				// candidate lists as they were when Label returned.
				StoreCandidateRects(labels);
				// The overlap reduction is skipped when the run has been aborted.
				if (!AbortHandler.Check(graph))
				{
					//reducing the label overlap
					if (reduceLabelOverlaps)
					{
						PerformPostprocessing(graph, selection, labels.Length);
					}
				}
			}
			finally
			{
				edge2MaxAllowedDistances = null;
				if (groupingSupport != null)
				{
					groupingSupport.Dispose();
					groupingSupport = null;
				}
			}
		}

		/// <summary>
		/// Label the nodes and edges specified by the given lists of nodes and edges.
		/// </summary>
		/// <remarks>
		/// This method labels the given <paramref name="graph"/> according to the
		/// given arguments which specify the labeling subgraph, the feature that
		/// labels are considered for overlap.
		/// </remarks>
		/// <param name="graph">The graph whose labels should be layouted.</param>
		/// <param name="nodeLabels">The list of the
		/// <see cref="T:zaldaNia.Layout.INodeLabelLayout"/> which should be affected by the algorithm.</param>
		/// <param name="edgeLabels">The list of the
		/// <see cref="T:zaldaNia.Layout.IEdgeLabelLayout"/> which should be affected by the algorithm.</param>
		public virtual void Label(LayoutGraph graph, YList nodeLabels, YList edgeLabels) 
		{
			// Labels are compared by reference. The provider reports true exactly for the labels
			// in the two lists, and all other labels keep their placement.
			ReferenceDictionary labelSet = new ReferenceDictionary();
			object marker = new object();
			ICursor cursor = nodeLabels.Cursor();
			while (cursor.Ok) 
			{
				INodeLabelLayout nodeLabelLayout = (INodeLabelLayout) cursor.Current;
				labelSet[nodeLabelLayout] = marker;
				cursor.Next();
			}
			IDataProvider affectedDp;
			ICursor cursor2 = edgeLabels.Cursor();
			while (cursor2.Ok) 
			{
				IEdgeLabelLayout edgeLabelLayout = (IEdgeLabelLayout) cursor2.Current;
				labelSet[edgeLabelLayout] = marker;
				cursor2.Next();
			}
			affectedDp = new LabelSetDataProvider(labelSet);
			LabelImpl(graph, affectedDp);
		}

		internal virtual IEdgeMap GetEdge2MaxAllowedDistances() 
		{
			return edge2MaxAllowedDistances;
		}

		internal virtual void PerformPostprocessing(LayoutGraph graph, IDataProvider selection, int labelCount) 
		{
			LabelPlacer labelPlacer = new LabelPlacer();
			// The grid is coarser for larger inputs. For example, 800 nodes, 900 edges and 400
			// labels give 2100 elements, which selects a cell size of 10. Above 5000 elements the
			// size is 20, and up to 1000 it is 5.
			int num = graph.NodeCount + graph.EdgeCount + labelCount;
			if (num > 5000) 
			{
				labelPlacer.GridCellSize = 20;
			}
			else if (num > 1000) 
			{
				labelPlacer.GridCellSize = 10;
			}
			else 
			{
				labelPlacer.GridCellSize = 5;
			}
			labelPlacer.CandidateRadius = 35;
			labelPlacer.SearchDistance = 5;
			labelPlacer.PreferContested = true;
			labelPlacer.CommitPlacements = true;
			labelPlacer.SkipOnEdgeLabels = false;
			labelPlacer.Place(graph, selection);
		}

		private static bool IsFixedInsideNode(YRectangle nodeBounds, INodeLabelLayout labelLayout)
		{
			YOrientedRectangle nodeBox = new YOrientedRectangle(nodeBounds);
			if (!YOrientedRectangle.Contains(nodeBox, labelLayout.OrientedBox, Epsilon))
			{
				return false;
			}
			// A label counts as fixed inside only if it lies within the node bounds, with a
			// tolerance of Epsilon, and its model cannot represent arbitrary positions. Labels
			// with a free model are never treated as fixed.
			return !IsFreeModel(labelLayout.LabelModel);
		}

		private static bool IsFreeModel(INodeLabelLayoutModel model)
		{
			if (model is FreeNodeLabelLayoutModel)
			{
				return true;
			}
			for (int i = 0; i < TestLabelBoxes.Length; i++)
			{
				// The model is probed with three label boxes of different sizes, positions and
				// orientations against a 30 by 30 node. If it reproduces each box within a
				// tolerance of 1, it is treated as able to hold any position, just like the free
				// model.
				object param = model.CreateModelParameter(TestLabelBoxes[i], TestNodeLayout);
				YOrientedRectangle placement = model.GetLabelPlacement(
					TestLabelBoxes[i].Size, TestNodeLayout, param);
				// A single box the model cannot reproduce is enough to treat it as a restricted
				// model.
				if (!YOrientedRectangle.Contains(TestLabelBoxes[i], placement, 1))
				{
					return false;
				}
			}
			return true;
		}

		private CandidateProviderBase[] CreateCandidateProviders(LayoutGraph graph, IDataProvider selection)
		{
			IDataProvider labelLayoutModelDP = graph.GetDataProvider(LabelModelDpKey);
			// The array is sized by a separate count pass. Both passes must walk the same nodes
			// and edges, in the same order, so that each index is filled exactly once: node labels
			// first, then edge labels.
			CandidateProviderBase[] labels = new CandidateProviderBase[CountLabels(graph)];
			int num = 0;
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				YRectangle boundingBox = graph.GetBoundingBox(node);
				INodeLabelLayout[] nodeLabelLayouts = graph.GetLabelLayout(node);
				int i = 0;
				while (i < nodeLabelLayouts.Length)
				{
					// The index num is also the id given to the provider, so a provider's id
					// equals its position in the array.
					labels[num] = new NodeLabelCandidateSource(num, nodeLabelLayouts[i]);
					YOrientedRectangle orientedBox = nodeLabelLayouts[i].OrientedBox;
					// The flag is true when the label must keep its current placement: node labels
					// are not placed, the label is a fixed internal one that must not move, the
					// selection excludes it, or its box has no positive width or height. A
					// selection that is null affects all labels.
					bool isLabelInternal = !placeNodeLabels || (!moveInternalNodeLabels && IsFixedInsideNode(
						boundingBox, nodeLabelLayouts[i])) || (
						selection != null && !selection.GetBool(
						nodeLabelLayouts[i])) || orientedBox.Width <= 0.0 || orientedBox.Height <= 0.0;
					// The same flag is passed to the candidate factory below, so both sides get an
					// identical decision.
					labels[num].SetEnabled(isLabelInternal);
					INodeLabelLayoutModel nodeLabelLayoutModel = labelLayoutModelDP == null
						? null
						: (INodeLabelLayoutModel) labelLayoutModelDP.Get(nodeLabelLayouts[i]);
					YList list = LabelCandidateFactory.CreateCandidates(graph, node, nodeLabelLayouts[i], nodeLabelLayoutModel, isLabelInternal);
					labels[num].SetCandidateList(list);
					i++;
					num++;
				}
				nodeCursor.Next();
			}
			// The edge map is created fresh for each run and cleared in the finally block of
			// LabelImpl, so no limits carry over between runs.
			edge2MaxAllowedDistances = Maps.CreateHashedEdgeMap();
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				IEdgeLabelLayout[] edgeLabelLayouts = graph.GetLabelLayout(edge);
				int j = 0;
				while (j < edgeLabelLayouts.Length)
				{
					labels[num] = new EdgeLabelCandidateProvider(num, edgeLabelLayouts[j]);
					YOrientedRectangle orientedBox2 = edgeLabelLayouts[j].OrientedBox;
					bool isLabelInternal2 = !placeEdgeLabels || (
						selection != null && !selection.GetBool(
						edgeLabelLayouts[j])) || orientedBox2.Width <= 0.0 || orientedBox2.Height <= 0.0;
					labels[num].SetEnabled(isLabelInternal2);
					IEdgeLabelLayoutModel edgeLabelLayoutModel = labelLayoutModelDP == null
						? null
						: (IEdgeLabelLayoutModel) labelLayoutModelDP.Get(edgeLabelLayouts[j]);
					if (placeEdgeLabels)
					{
						// The limits must exist before this edge's candidates are created, because
						// the factory reads them from the same map.
						ComputeMaxAllowedDistances(graph, edge, edge2MaxAllowedDistances, selection);
					}
					YList list2 = EdgeLabelCandidateFactory.CollectLabelCandidates(graph, edge, edgeLabelLayouts[j],
						edgeLabelLayoutModel, isLabelInternal2, edgeCandidateOption, autoFlipping, edge2MaxAllowedDistances);
					labels[num].SetCandidateList(list2);
					j++;
					num++;
				}
				edgeCursor.Next();
			}
			// The node overlap filter runs before the edge overlap filter. Both only prune the
			// candidate lists already built above.
			if (removeNodeOverlaps)
			{
				RemoveNodesOverlaps(graph, labels);
			}
			if (removeEdgeOverlaps)
			{
				RemoveEdgesOverlaps(graph, labels);
			}
			return labels;
		}

		private void ComputeMaxAllowedDistances(LayoutGraph graph, Edge edge, IEdgeMap distances,
			IDataProvider selection)
		{
			ComputeMaxAllowedDistancesAt(graph, edge.Source, selection, distances);
			ComputeMaxAllowedDistancesAt(graph, edge.Target, selection, distances);
		}

		private void ComputeMaxAllowedDistancesAt(LayoutGraph graph, Node node, IDataProvider selection,
			IEdgeMap distances)
		{
			// The node itself is used as a key in the same map, set at the end of this method.
			// This way a node shared by several edges, or by several labels of one edge, is
			// processed only once per candidate creation.
			if (distances.Get(node) != null)
			{
				return;
			}
			// This counts the selected labels on incident edges that prefer this node's end of
			// their edge, at the node or at its port. The count scales the allowed distances
			// below.
			int num = CountPortLabels(graph, node, selection);
			// Both extra allowances are zero for nodes of degree 0 or 1. From degree 2 on, they
			// grow by 10 and 2 per incident edge.
			double num2 = (double)((node.Degree > 1) ? node.Degree * 10 : 0);
			double num3 = (double)((node.Degree > 1) ? node.Degree * 2 : 0);
			IEdgeCursor edgeCursor = node.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				IEdgeLabelLayout[] edgeLabelLayout = graph.GetEdgeLabelLayout(edge);
				if (edgeLabelLayout != null && edgeLabelLayout.Length != 0)
				{
					// The four slot array is shared by both end nodes of the edge. It is created
					// lazily by whichever end is processed first, so the source and target passes
					// each fill their own slots.
					double[] array = (double[])distances.Get(edge);
					if (array == null)
					{
						array = new double[4];
						distances.Set(edge, array);
					}
					// The path length is the sum of all segment lengths of the edge path, so bends
					// make the source and target limits larger.
					double num4 = GetEdgePathLength(graph, edge);
					bool flag = edge.Source == node;
					for (int i = 0; i < edgeLabelLayout.Length; i++)
					{
						IEdgeLabelLayout edgeLabelLayout2 = edgeLabelLayout[i];
						PreferredPlacementDescriptor preferredPlacementDescriptor =
							edgeLabelLayout2.PreferredPlacementDescriptor;
						if (preferredPlacementDescriptor != null)
						{
							if (selection == null || selection.GetBool(edgeLabelLayout2))
							{
								if (flag)
								{
									if (preferredPlacementDescriptor.IsAtSource ||
										preferredPlacementDescriptor.IsAtSourcePort)
									{
										if (preferredPlacementDescriptor.IsAtSourcePort &&
											!preferredPlacementDescriptor.IsAtSource)
										{
											// Slot 0 holds the limit for labels preferred only at
											// the source port, slot 1 for labels at the source,
											// slot 2 for labels only at the target port, and slot
											// 3 for labels at the target. With 2 port labels at a
											// node of degree 3, slot 0 is 50 * 2 * 0.5 + 6 = 56.
											array[0] = 50.0 * (double)num * 0.5 + num3;
											// A label counts toward one slot only. The continue
											// skips the target checks, which cannot match anyway
											// because this node is the source.
											continue;
										}
										// The "at source" limit is the larger of 50 per port label
										// and a fifth of the edge path length, plus 10 per
										// incident edge. For 2 port labels, degree 3 and an 800
										// long path, that is max(100, 160) + 30 = 190.
										array[1] = 100.0 * (double)num * 0.5;
										array[1] = Math.Max(array[1], num4 * 0.2);
										array[1] += num2;
										continue;
									}
								}
								if (!flag)
								{
									if (preferredPlacementDescriptor.IsAtTarget ||
										preferredPlacementDescriptor.IsAtTargetPort)
									{
										if (preferredPlacementDescriptor.IsAtTargetPort &&
											!preferredPlacementDescriptor.IsAtTarget)
										{
											array[2] = 50.0 * (double)num * 0.5 + num3;
										}
										else
										{
											array[3] = 100.0 * (double)num * 0.5;
											array[3] = Math.Max(array[3], num4 * 0.2);
											array[3] += num2;
										}
									}
								}
							}
						}
					}
				}
				edgeCursor.Next();
			}
			// This marks the node as done for the guard at the top. It is set even when no
			// incident edge has labels.
			distances.Set(node, true);
		}

		internal static double GetEdgePathLength(LayoutGraph graph, Edge edge)
		{
			YPointPath path = graph.GetPath(edge);
			double num = 0.0;
			ILineSegmentCursor lineSegmentCursor = path.LineSegments();
			while (lineSegmentCursor.Ok)
			{
				num += lineSegmentCursor.LineSegment.Length();
				lineSegmentCursor.Next();
			}
			return num;
		}

		private static int CountPortLabels(LayoutGraph graph, Node node, IDataProvider selection)
		{
			int num = 0;
			IEdgeCursor edgeCursor = node.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				IEdgeLabelLayout[] edgeLabelLayout = graph.GetEdgeLabelLayout(edge);
				if (edgeLabelLayout != null)
				{
					bool flag = edge.Source == node;
					for (int i = 0; i < edgeLabelLayout.Length; i++)
					{
						IEdgeLabelLayout edgeLabelLayout2 = edgeLabelLayout[i];
						PreferredPlacementDescriptor preferredPlacementDescriptor =
							edgeLabelLayout2.PreferredPlacementDescriptor;
						if (preferredPlacementDescriptor != null)
						{
							if (selection == null || selection.GetBool(edgeLabelLayout2))
							{
								if (flag)
								{
									if (preferredPlacementDescriptor.IsAtSource ||
										preferredPlacementDescriptor.IsAtSourcePort)
									{
										num++;
										continue;
									}
								}
								if (!flag)
								{
									if (preferredPlacementDescriptor.IsAtTarget ||
										preferredPlacementDescriptor.IsAtTargetPort)
									{
										num++;
									}
								}
							}
						}
					}
				}
				edgeCursor.Next();
			}
			return num;
		}

		/// <summary>
		/// Removes the label candidates that overlap with
		/// nodes of the given graph <paramref name="graph"/>.
		/// </summary>
		/// <param name="graph">The graph the reduction should be applied at. </param>
		/// <param name="labels">An array that contains the label informations. </param>
		internal virtual void RemoveNodesOverlaps(LayoutGraph graph, CandidateProviderBase[] labels)
		{
			YList collection = new YList();
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				collection.Add(new NodeRectangle(graph.GetBoundingBox(nodeCursor.Node), nodeCursor.Node));
				nodeCursor.Next();
			}
			for (int i = 0; i < labels.Length; i++)
			{
				ICursor cursor = labels[i].GetCandidateList().Cursor();
				while (cursor.Ok)
				{
					LabelCandidate item = (LabelCandidate) cursor.Current;
					// Candidates with zero width or height are left out of the intersection run.
					// As a result, they are never marked and never removed here.
					if (item.Width > 0.0 && item.Height > 0.0)
					{
						collection.Add(item);
					}
					cursor.Next();
				}
			}
			// This map collects the candidates found to overlap. It is read after the intersection
			// run has finished, so the lists are not changed during the run.
			IDataMap data = Maps.CreateHashedDataMap();
			IntersectionAlgorithm.Intersect(collection, new NodeOverlapHandler(graph, groupingSupport, data));
			for (int j = 0; j < labels.Length; j++)
			{
				YList list = labels[j].GetCandidateList();
				for (ListCell listCell = list.FirstCell; listCell != null; listCell = listCell.Succ())
				{
					LabelCandidate labelCandidate = (LabelCandidate) listCell.Info;
					if (labelCandidate.NodeOverlapPenalty > 0.0 && data.GetBool(labelCandidate))
					{
						list.RemoveCell(listCell);
					}
				}
			}
		}

		/// <summary>
		/// Removes the label candidates that overlap with
		/// edges of the given graph <paramref name="graph"/>.
		/// </summary>
		/// <param name="graph">The graph the reduction should be applied at. </param>
		/// <param name="labels">An array that contains the label informations. </param>
		internal virtual void RemoveEdgesOverlaps(LayoutGraph graph, CandidateProviderBase[] labels)
		{
			YList collection = new YList();
			for (int i = 0; i < labels.Length; i++)
			{
				ICursor cursor = labels[i].GetCandidateList().Cursor();
				while (cursor.Ok)
				{
					LabelCandidate item = (LabelCandidate) cursor.Current;
					if (item.Width > 0.0 && item.Height > 0.0)
					{
						collection.Add(item);
					}
					cursor.Next();
				}
			}
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				// The edge paths are clipped at the node bounds, so the segments inside the end
				// nodes do not mark candidates.
				ILineSegmentCursor lineSegmentCursor = LayoutGraphUtilities
					.ClipEdgePathOnBounds(graph, edgeCursor.Edge)
					.LineSegments();
				while (lineSegmentCursor.Ok)
				{
					LineSegment lineSegment = lineSegmentCursor.LineSegment;
					collection.Add(new EdgeLineSegment(lineSegment, edgeCursor.Edge));
					lineSegmentCursor.Next();
				}
				edgeCursor.Next();
			}
			IDataMap data = Maps.CreateHashedDataMap();
			IntersectionAlgorithm.Intersect(collection, new EdgeOverlapHandler(graph, edgeGroupOverlapAllowed, data));
			for (int j = 0; j < labels.Length; j++)
			{
				YList list = labels[j].GetCandidateList();
				for (ListCell listCell = list.FirstCell; listCell != null; listCell = listCell.Succ())
				{
					LabelCandidate labelCandidate = (LabelCandidate) listCell.Info;
					if (labelCandidate.EdgeOverlapPenalty > 0.0 && data.GetBool(labelCandidate))
					{
						list.RemoveCell(listCell);
					}
				}
			}
		}

		private static int CountLabels(LayoutGraph graph)
		{
			int num = 0;
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				num += graph.GetLabelLayout(nodeCursor.Node).Length;
				nodeCursor.Next();
			}
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				num += graph.GetLabelLayout(edgeCursor.Edge).Length;
				edgeCursor.Next();
			}
			return num;
		}

		/// <summary>
		/// Returns the profit for the given <paramref name="candidate"/>.
		/// </summary>
		/// <param name="candidate">The <see cref="T:zaldaNia.Layout.Labeling.LabelCandidate"/> the profit should be determined for.</param>
		/// <returns>
		/// The profit of the candidate according to the currently used
		/// profit model.
		/// </returns>
		/// <seealso cref="P:zaldaNia.Layout.Labeling.LabelCandidate.Profit"/>
		public virtual double GetProfit(LabelCandidate candidate)
		{
			if (profitModel != null)
			{
				return profitModel.GetProfit(candidate);
			}
			// Without a profit model, every candidate gets the same profit of 1.
			return 1.0;
		}

		/// <remarks>This property provides the rects calculated during labeling and considered for post processing.</remarks>
		/// <returns>A <see cref="T:zaldaNia.Algorithms.YList"/> containing the rectangles used during labeling.</returns>
		internal virtual zaldaNia.Algorithms.YList Rects
		{
			get
			{
				return rects;
			}
		}

		/// <remarks>This property determines wheter or not the list of rects is built and provided by this algorithm.</remarks>
		/// <returns><see langword="true"/> if StoreRects is set otherwise <see langword="false"/>.</returns>
		internal virtual bool StoreRects
		{
			get
			{
				return storeRects;
			}
			set
			{
				storeRects = value;
			}
		}

		private void StoreCandidateRects(CandidateProviderBase[] labels)
		{
			if (!storeRects)
			{
				return;
			}
			// The list is reused across runs, so Rects only holds the candidates of the latest
			// run.
			if (rects == null)
			{
				rects = new zaldaNia.Algorithms.YList();
			}
			else
			{
				rects.Clear();
			}
			for (int i = 0; i < labels.Length; i++)
			{
				ICursor cursor = labels[i].GetCandidateList().Cursor();
				while (cursor.Ok)
				{
					rects.Add(cursor.Current);
					cursor.Next();
				}
			}
		}

		/// <summary>
		/// This property determines whether or not labels may overlap edges that
		/// belong to the same source or target edge group as the edge of the label.
		/// </summary>
		public virtual bool EdgeGroupOverlapAllowed
		{
			get
			{
				return edgeGroupOverlapAllowed;
			}
			set
			{
				edgeGroupOverlapAllowed = value;
			}
		}
		private sealed class LabelSetDataProvider : DataProviderAdapter
		{
			private readonly ReferenceDictionary labelSet;

			public LabelSetDataProvider(ReferenceDictionary labelSet)
			{
				this.labelSet = labelSet;
			}

			public override bool GetBool(object dataHolder)
			{
				return labelSet[dataHolder] != null;
			}
		}

		internal class NodeOverlapHandler : zaldaNia.Algorithms.Geometry.IntersectionAlgorithm.IIntersectionHandler
		{
			private const int CheckInterval = 20;
			private readonly AbortHandler abortHandler;
			private readonly IDataMap overlapMap;
			internal GroupingSupport groupingSupport;
			internal LayoutGraph graph;
			private int countdown = 20;

			public NodeOverlapHandler(LayoutGraph graph, GroupingSupport groupingSupport, IDataMap overlapMap)
			{
				this.groupingSupport = groupingSupport;
				this.graph = graph;
				this.overlapMap = overlapMap;
				abortHandler = AbortHandler.GetFromGraph(graph);
			}

			public virtual void CheckIntersection(object first, object second)
			{
				// The abort handler is queried once every 21 calls rather than on every pair,
				// which limits its cost during large intersection runs. The countdown goes from 20
				// down to 0 before each check.
				if (countdown-- == 0)
				{
					abortHandler.Check();
					countdown = CheckInterval;
				}
				LabelCandidate labelCandidate = null;
				Node node = null;
				// The intersection algorithm reports pairs in either order and also reports pairs
				// of the same kind. Only a candidate paired with a node is evaluated; any other
				// pair falls through.
				if (first is LabelCandidate)
				{
					labelCandidate = (LabelCandidate) first;
				}
				else if (first is NodeRectangle)
				{
					node = ((NodeRectangle) first).node;
				}
				if (second is LabelCandidate)
				{
					labelCandidate = (LabelCandidate) second;
				}
				else if (second is NodeRectangle)
				{
					node = ((NodeRectangle) second).node;
				}
				if (labelCandidate != null && node != null)
				{
					// The node rectangle is shrunk by 0.001 on every side, so a candidate that
					// merely touches the border does not count as an overlap. A 30 by 30 node at
					// 0,0 is tested as 0.001 to 29.999. Math.Max keeps the size at zero or more
					// for nodes thinner than 0.002.
					YRectangle rectangle1 = new YRectangle(graph.GetX(node) + 0.001,
						graph.GetY(node) + 0.001,
						Math.Max(0.0, graph.GetWidth(node) - 0.002),
						Math.Max(0.0, graph.GetHeight(node) - 0.002));
					if (!YOrientedRectangle.Intersects(labelCandidate.Box, rectangle1, 0.0))
					{
						return;
					}
					if (labelCandidate is NodeLabelCandidate)
					{
						NodeLabelCandidate nodeLabelCandidate = (NodeLabelCandidate) labelCandidate;
						// Internal node label candidates may overlap nodes, their owner included.
						if (nodeLabelCandidate.Internal)
						{
							return;
						}
						// A label of a node nested in this group node is allowed over it, but only
						// when the candidate lies entirely within the group's bounds. The walk
						// starts at the label's owner node itself.
						if (groupingSupport != null && groupingSupport.IsGroupNode(node))
						{
							INodeLayout nodeLayout = graph.GetNodeLayout(node);
							YRectangle boundingBox = nodeLabelCandidate.BoundingBox;
							Node container = graph.GetOwner(
								(INodeLabelLayout) nodeLabelCandidate.Owner);
							while (container != null)
							{
								if (container == node
									&& nodeLayout.X <= boundingBox.X
									&& nodeLayout.Y <= boundingBox.Y
									&& nodeLayout.X + nodeLayout.Width >= boundingBox.X + boundingBox.Width
									&& nodeLayout.Y + nodeLayout.Height >= boundingBox.Y + boundingBox.Height)
								{
									return;
								}
								container = groupingSupport.GetParent(container);
							}
						}
					}
					else if (labelCandidate is EdgeLabelCandidate && groupingSupport != null &&
					         groupingSupport.IsGroupNode(node))
					{
						EdgeLabelCandidate edgeLabelCandidate = (EdgeLabelCandidate) labelCandidate;
						Edge edge = graph.GetOwner((IEdgeLabelLayout) edgeLabelCandidate.Owner);
						INodeLayout nodeLayout = graph.GetNodeLayout(node);
						YRectangle boundingBox = edgeLabelCandidate.BoundingBox;
						// For edge labels, group nodes that contain the source or the target are
						// checked. Starting from the parent means the end nodes themselves are
						// never exempt.
						Node node2 = groupingSupport.GetParent(edge.Source);
						while (node2 != null)
						{
							if (node2 == node
								&& nodeLayout.X <= boundingBox.X
								&& nodeLayout.Y <= boundingBox.Y
								&& nodeLayout.X + nodeLayout.Width >= boundingBox.X + boundingBox.Width
								&& nodeLayout.Y + nodeLayout.Height >= boundingBox.Y + boundingBox.Height)
							{
								return;
							}
							node2 = groupingSupport.GetParent(node2);
						}
						Node node3 = groupingSupport.GetParent(edge.Target);
						while (node3 != null)
						{
							if (node3 == node
								&& nodeLayout.X <= boundingBox.X
								&& nodeLayout.Y <= boundingBox.Y
								&& nodeLayout.X + nodeLayout.Width >= boundingBox.X + boundingBox.Width
								&& nodeLayout.Y + nodeLayout.Height >= boundingBox.Y + boundingBox.Height)
							{
								return;
							}
							node3 = groupingSupport.GetParent(node3);
						}
					}
					// The map only records that the candidate overlaps some node. The candidate is
					// removed later, and only if its NodeOverlapPenalty is positive.
					overlapMap.SetBool(labelCandidate, true);
					return;
				}
			}
		}

		internal class EdgeOverlapHandler : zaldaNia.Algorithms.Geometry.IntersectionAlgorithm.IIntersectionHandler
		{
			private const int CheckInterval = 20;
			private readonly AbortHandler abortHandler;
			private readonly IDataMap overlapMap;
			internal LayoutGraph graph;
			internal bool respectPortGroups;
			private int countdown = 20;

			internal EdgeOverlapHandler(LayoutGraph graph, bool respectPortGroups, IDataMap overlapMap)
			{
				this.respectPortGroups = respectPortGroups;
				this.graph = graph;
				this.overlapMap = overlapMap;
				abortHandler = AbortHandler.GetFromGraph(graph);
			}

			public virtual void CheckIntersection(object first, object second)
			{
				if (countdown-- == 0)
				{
					abortHandler.Check();
					countdown = CheckInterval;
				}
				LabelCandidate labelCandidate = null;
				EdgeLineSegment segment = null;
				if (first is LabelCandidate)
				{
					labelCandidate = (LabelCandidate) first;
				}
				else if (first is EdgeLineSegment)
				{
					segment = (EdgeLineSegment) first;
				}
				if (second is LabelCandidate)
				{
					labelCandidate = (LabelCandidate) second;
				}
				else if (second is EdgeLineSegment)
				{
					segment = (EdgeLineSegment) second;
				}
				if (labelCandidate != null && segment != null)
				{
					// When group overlaps are allowed, a label may cross segments of edges that
					// share its own edge's source or target port group id. A null group id never
					// matches.
					if (respectPortGroups && segment.GetEdge() != null && labelCandidate.Owner is IEdgeLabelLayout)
					{
						Edge edge = segment.GetEdge();
						IDataProvider sourceProvider = graph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
						object sourceId = sourceProvider != null ? sourceProvider.Get(edge) : null;
						if (sourceId != null && sourceId.Equals(
							sourceProvider.Get(graph.GetOwner(
							(IEdgeLabelLayout) labelCandidate.Owner))))
						{
							return;
						}
						IDataProvider targetProvider = graph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
						object targetId = targetProvider != null ? targetProvider.Get(edge) : null;
						if (targetId != null && targetId.Equals(
							targetProvider.Get(graph.GetOwner(
							(IEdgeLabelLayout) labelCandidate.Owner))))
						{
							return;
						}
					}
					// Internal candidates of an edge label are never removed for overlapping their
					// own edge.
					if (labelCandidate.Internal && labelCandidate.Owner is IEdgeLabelLayout &&
					    (graph.GetOwner((IEdgeLabelLayout) labelCandidate.Owner) == segment.GetEdge()))
					{
						return;
					}
					// Only candidates whose box meets the segment within a tolerance of 0.001 are
					// marked. The removal later also requires a positive EdgeOverlapPenalty.
					if (YOrientedRectangle.Intersects(labelCandidate.Box, segment, 0.001))
					{
						overlapMap.SetBool(labelCandidate, true);
					}
					return;
				}
			}
		}

		internal class EdgeLineSegment : LineSegment
		{
			internal Edge edge;

			internal EdgeLineSegment(LineSegment segment, Edge edge) : base(segment.FirstEndPoint,
				segment.SecondEndPoint)
			{
				this.edge = edge;
			}

			internal virtual Edge GetEdge()
			{
				return edge;
			}
		}

		internal sealed class NodeRectangle : YRectangle
		{
			internal Node node;

			public NodeRectangle(YRectangle bounds, Node node) : base(bounds.OriginX,
				bounds.OriginY, bounds.WidthValue, bounds.HeightValue)
			{
				this.node = node;
			}
		}
	}
}

/*
 * Prepares edge labels for a bend handler that works over a planarized embedding. Install
 * registers a fresh node map under the edge-label reference key and gathers every label list from
 * the edge label map into the label layouts. It takes the label model from the first labeled edge
 * that has a label layout and adds itself as a listener. CollectLabels does the same setup for a
 * given edge list, but it splits each labeled edge's labels across the pieces the edge context
 * recorded for that edge instead of gathering them. LabelPlacementComparer orders labels by a
 * source, center and target rank.
 */
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Layout;

internal class EdgeLabelCollector : BendHandler {
	public EdgeLabelCollector(IEdgeMap edgeLabelMap) {
		this.EdgeLabelMap = edgeLabelMap;
	}

	public override void Install(PlanarizedEmbedding layoutContext, IDataProvider dataProvider, int segmentUnit) {
		this.LayoutContext = layoutContext;
		this.SegmentUnit = segmentUnit;
		this.LayoutGraph = (zaldaNia.Layout.LayoutGraph)layoutContext.Graph();
		this.NodeLabelMap = this.LayoutGraph.CreateNodeMap();
		this.LabelModel = null;
		this.LayoutGraph.AddDataProvider(BendHandler.EdgeLabelRefDpKey, this.NodeLabelMap);
		IEdgeCursor edgeCursor = this.LayoutGraph.GetEdgeCursor();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			ObjectArrayList labels = (ObjectArrayList)this.EdgeLabelMap.Get(edge);
			// Edges with no entry or an empty list contribute nothing.
			if (labels != null && labels.Count > 0) {
				CollectionExtensions.TryAddRange<object>(this.LabelLayouts, labels);
				// Only the first labeled edge with at least one label layout sets the model; later
				// edges never overwrite it.
				if (this.LabelModel == null) {
					IEdgeLabelLayout[] edgeLabelLayout = this.LayoutGraph.GetEdgeLabelLayout(edge);
					if (edgeLabelLayout != null && edgeLabelLayout.Length != 0) {
						IEdgeLabelLayout iedgeLabelLayout = edgeLabelLayout[0];
						this.LabelModel = iedgeLabelLayout.LabelModel;
					}
				}
			}
			edgeCursor.Next();
		}
		layoutContext.AddListener(this);
		this.OrientationSupport = this.CreateOrientationSupport();
	}

	public virtual void CollectLabels(EdgeContext edgeContext, PlanarizedEmbedding layoutContext, IDataProvider dataProvider, zaldaNia.Algorithms.EdgeList edges) {
		this.LayoutContext = layoutContext;
		this.LayoutGraph = (zaldaNia.Layout.LayoutGraph)layoutContext.Graph();
		// Any node map left from Install or an earlier call is disposed before a new one is
		// registered under the same key.
		if (this.NodeLabelMap != null) {
			this.LayoutGraph.DisposeNodeMap(this.NodeLabelMap);
		}
		this.NodeLabelMap = this.LayoutGraph.CreateNodeMap();
		this.LabelModel = null;
		this.LayoutGraph.AddDataProvider(BendHandler.EdgeLabelRefDpKey, this.NodeLabelMap);
		IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			ObjectArrayList labels = (ObjectArrayList)this.EdgeLabelMap.Get(edge);
			if (labels != null && !labels.IsEmpty()) {
				zaldaNia.Algorithms.EdgeList edgeList = edgeContext.GetEdgeList(edge);
				if (edgeList != null) {
					// For an edge marked removed, pieces already marked processed are dropped, so
					// its labels go only to the remaining pieces.
					if (edgeContext.IsRemoved(edge)) {
						this.RemoveProcessedEdges(edgeList, edgeContext);
					}
					this.DistributeLabels(edge, edgeList.ToEdgeArray());
				}
				if (this.LabelModel == null) {
					IEdgeLabelLayout[] edgeLabelLayout = this.LayoutGraph.GetEdgeLabelLayout(edge);
					if (edgeLabelLayout != null && edgeLabelLayout.Length != 0) {
						this.LabelModel = edgeLabelLayout[0].LabelModel;
					}
				}
			}
			edgeCursor.Next();
		}
		layoutContext.AddListener(this);
	}

	private void RemoveProcessedEdges(zaldaNia.Algorithms.EdgeList edges, EdgeContext edgeContext) {
		IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			if (edgeContext.IsProcessed(edge)) {
				edges.RemoveAt(edgeCursor);
			}
			edgeCursor.Next();
		}
	}

	private void DistributeLabels(Edge edge, Edge[] parts) {
		ObjectArrayList labels = (ObjectArrayList)this.EdgeLabelMap.Get(edge);
		// Nothing is assigned when there are no labels or no pieces, and a single piece takes the
		// whole list unchanged.
		if (labels != null && !labels.IsEmpty() && parts.Length != 0) {
			if (parts.Length == 1) {
				this.EdgeLabelMap.Set(parts[0], labels);
				return;
			}
			ObjectArrayList sourceLabels = new ObjectArrayList();
			ObjectArrayList centerLabels = new ObjectArrayList();
			ObjectArrayList targetLabels = new ObjectArrayList();
			IToggleable iterator = labels.GetIterator();
			while (iterator.IsEnabled()) {
				LabelLayoutData labelLayoutData = (LabelLayoutData)iterator.GetValue();
				switch (labelLayoutData.PreferredPlacementDescriptor.PlaceAlongEdge) {
				case LabelPlacements.AtSource:
					sourceLabels.Add(labelLayoutData);
					break;
				case LabelPlacements.AtTarget:
					targetLabels.Add(labelLayoutData);
					break;
				default:
					centerLabels.Add(labelLayoutData);
					break;
				}
			}
			// With two pieces, source-end labels go to the first piece, and center and target
			// labels share the second.
			if (parts.Length == 2) {
				this.EdgeLabelMap.Set(parts[0], sourceLabels);
				centerLabels.AddAll(targetLabels);
				this.EdgeLabelMap.Set(parts[1], centerLabels);
				return;
			}
			Edge edge1 = parts[0];
			Edge edge2 = parts[parts.Length - 1];
			// This picks the middle piece: 3 pieces give (3+1)/2-1 = 1, 4 give 1, and 5 give 2.
			// For three or more pieces the index never equals the first or last, so the three
			// groups land on separate pieces.
			int num = (parts.Length + 1) / 2 - 1;
			Edge edge3 = parts[num];
			this.EdgeLabelMap.Set(edge1, sourceLabels);
			this.EdgeLabelMap.Set(edge2, targetLabels);
			this.EdgeLabelMap.Set(edge3, centerLabels);
		}
	}

	internal class LabelPlacementComparer : IComparer<object> {
		private const int RankSource = 0;

		private const int RankCenter = 1;

		private const int RankTarget = 2;

		/// <summary>
		/// Returns -1, 0 or 1 by rank alone, so labels of the same rank compare as equal.
		/// </summary>
		public virtual int Compare(object edge1, object edge2) {
			LabelLayoutData labelLayoutData = (LabelLayoutData)edge1;
			LabelLayoutData labelLayoutData2 = (LabelLayoutData)edge2;
			int num = this.GetPlacementRank((sbyte)labelLayoutData.PreferredPlacementDescriptor.PlaceAlongEdge);
			int num2 = this.GetPlacementRank((sbyte)labelLayoutData2.PreferredPlacementDescriptor.PlaceAlongEdge);
			if (num < num2) {
				return -1;
			}
			if (num > num2) {
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Placement 1 ranks first, 2 ranks last, and any other value ranks in the middle.
		/// </summary>
		private int GetPlacementRank(int placement) {
			if (placement == 1) {
				return 0;
			}
			if (placement == 2) {
				return 2;
			}
			return 1;
		}
	}
}

/// <summary>
/// Runs a layout with self-loops at group nodes held back, then routes those loops separately and,
/// if requested, places their labels. The loops are found and hidden before ApplyLayoutCore and
/// restored after it. A SelfLoopRouter then routes them while keeping every other edge's path. When
/// label placement is on, the new label boxes are also copied into any registered label layout
/// data.
/// </summary>
internal class SelfLoopGroupLayoutStage : zaldaNia.Layout.LayoutStageBase {
    private bool placeSelfLoopLabels;
    private bool PlaceSelfLoopLabels {
        get {
            return placeSelfLoopLabels;
        }
        set {
            placeSelfLoopLabels = value;
        }
    }
    public SelfLoopGroupLayoutStage(bool placeSelfLoopLabels) : base(null) {
        PlaceSelfLoopLabels = placeSelfLoopLabels;
    }
    public override void ApplyLayout(zaldaNia.Layout.LayoutGraph graph) {
        zaldaNia.Algorithms.EdgeList selfLoops = new zaldaNia.Algorithms.EdgeList();
        zaldaNia.Algorithms.IEdgeMap selfLoopMap = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
        zaldaNia.Algorithms.Util.LayoutGraphHider hider = new zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
        zaldaNia.Layout.Grouping.GroupingSupport grouping = new zaldaNia.Layout.Grouping.GroupingSupport(graph);
        zaldaNia.Algorithms.IEdgeCursor edgeCursor = graph.GetEdgeCursor();
        while (edgeCursor.Ok) {
            zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
            // A self-loop is held back only if its node is a group node; other self-loops stay
            // visible to the core step.
            if (edge.SelfLoop && grouping.IsGroupNode(edge.Source)) {
                selfLoops.Add(edge);
                selfLoopMap.SetBool(edge, true);
                hider.Hide(edge);
            }
            edgeCursor.Next();
        }
        grouping.Dispose();
        ApplyLayoutCore(graph);
        if (!selfLoops.IsEmpty()) {
            hider.UnhideAll();
            zaldaNia.Algorithms.IDataProvider previousKeepProvider = graph.GetDataProvider(zaldaNia.Layout.SelfLoopRouter.KeepSelfLoopLayoutDpKey);
            // The negated map marks only the restored loops as not kept, so the router changes
            // just their paths. A provider already present under the key is restored afterwards.
            graph.AddDataProvider(zaldaNia.Layout.SelfLoopRouter.KeepSelfLoopLayoutDpKey, zaldaNia.Algorithms.Util.DataProviders.CreateNegatedDataProvider(selfLoopMap));
            new zaldaNia.Layout.SelfLoopRouter(null).ApplyLayout(graph);
            graph.RemoveDataProvider(zaldaNia.Layout.SelfLoopRouter.KeepSelfLoopLayoutDpKey);
            if (previousKeepProvider != null) {
                graph.AddDataProvider(zaldaNia.Layout.SelfLoopRouter.KeepSelfLoopLayoutDpKey, previousKeepProvider);
            }
            if (PlaceSelfLoopLabels) {
                zaldaNia.Algorithms.YList labels = new zaldaNia.Algorithms.YList();
                System.Collections.Generic.Dictionary<zaldaNia.Layout.IEdgeLabelLayout, zaldaNia.Layout.LabelLayoutData> labelData = new System.Collections.Generic.Dictionary<zaldaNia.Layout.IEdgeLabelLayout, zaldaNia.Layout.LabelLayoutData>();
                zaldaNia.Algorithms.IDataProvider labelDataProvider = graph.GetDataProvider(zaldaNia.Layout.LabelLayoutKeys.EdgeLabelLayoutDpKey);
                zaldaNia.Algorithms.IEdgeCursor selfLoopCursor = selfLoops.Edges();
                while (selfLoopCursor.Ok) {
                    zaldaNia.Layout.IEdgeLabelLayout[] labelLayouts = graph.GetEdgeLabelLayout(selfLoopCursor.Edge);
                    // Label data is optional. When no provider exists, or an edge's array is
                    // shorter than its label list, those labels are still placed but get no data
                    // entry.
                    zaldaNia.Layout.LabelLayoutData[] dataArray = labelDataProvider == null ? null : (zaldaNia.Layout.LabelLayoutData[])labelDataProvider.Get(selfLoopCursor.Edge);
                    for (int i = 0; i < labelLayouts.Length; i++) {
                        labels.Add(labelLayouts[i]);
                        if (dataArray != null && dataArray.Length > i) {
                            labelData[labelLayouts[i]] = dataArray[i];
                        }
                    }
                    selfLoopCursor.Next();
                }
                // An empty node-label list limits placement to these self-loop edge labels.
                new zaldaNia.Layout.Labeling.GenericLabeling(){MaximumDuration = 0L}.Label(graph, new zaldaNia.Algorithms.YList(), labels);
                // After placement, each recorded data entry takes its label's new oriented box, so
                // the data matches the placed label.
                if (labelDataProvider != null) {
                    foreach (System.Collections.Generic.KeyValuePair<zaldaNia.Layout.IEdgeLabelLayout, zaldaNia.Layout.LabelLayoutData> entry in labelData) {
                        zaldaNia.Layout.IEdgeLabelLayout label = entry.Key;
                        entry.Value.Bounds = label.OrientedBox;
                    }
                }
            }
        }
    }
}

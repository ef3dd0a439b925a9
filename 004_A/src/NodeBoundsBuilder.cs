/*
 * Measures how far each non-group node's halo and labels reach past its bounds, and pads the node
 * by that much through BoxLayout so the layout leaves room for them. BuildBoxes runs before the
 * layout and ApplyBoxes after it. In between, GetNodeBounds rebuilds a padded node's real box with
 * its halo, plus one rectangle per label. A node counts as a group node when its id appears as
 * some node's parent id.
 */
using zaldaNia.Layout.Grouping;
using Algo = zaldaNia.Algorithms;
using Geo = zaldaNia.Algorithms.Geometry;
using Lay = zaldaNia.Layout;

internal class NodeBoundsBuilder {
    // Fields

    private BoxLayout boxLayout;

    private Algo.INodeMap boxes;

    // Static methods

    private static Algo.IDataProvider CreateGroupNodeProvider(Lay.LayoutGraph graph) {
        // Both the parent-id and node-id providers are needed to recognise group nodes.
        Algo.IDataProvider dataProvider = graph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
        Algo.IDataProvider dataProvider2 = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
        if (dataProvider2 != null && dataProvider != null) {
            // Collects the parent id of every node; a node is a group node when its own id is in
            // this set.
            HashSet parentIds = new HashSet();
            Algo.INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok) {
                parentIds.TryAdd(dataProvider.Get(nodeCursor.Node));
                nodeCursor.Next();
            }
            return new ContainedKeyProvider(dataProvider2, parentIds);
        }
        // Without grouping data no node is treated as a group node, so every node may be padded.
        return Algo.Util.DataProviders.CreateConstantDataProvider(false);
    }
    
    // Methods

    public virtual void BuildBoxes(Lay.LayoutGraph graph, int grid) {
        // Without labels or halos nothing is padded, and boxLayout stays null so ApplyBoxes does
        // nothing.
        if (!HasLabelsOrHalos(graph)) {
            return;
        }
        Algo.IDataProvider dataProvider = CreateGroupNodeProvider(graph);
        boxLayout = new BoxLayout(graph, grid);
        boxes = Algo.Util.Maps.CreateHashedNodeMap();
        Algo.INodeCursor nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok) {
            Algo.Node node = nodeCursor.Node;
            // Group nodes are never padded.
            if (!dataProvider.GetBool(node)) {
                // Starts from the node's box widened by its halo, then grows it to cover every
                // label box; label bounds are offsets from the node center, hence the translation.
                Geo.YRectangle yrectangle = Lay.NodeHalo.GetHaloBox(graph, node);
                Algo.IDataProvider dataProvider2 = graph.GetDataProvider(Lay.LabelLayoutKeys.NodeLabelLayoutDpKey);
                if (dataProvider2 != null && dataProvider2.Get(node) != null) {
                    Lay.LabelLayoutData[] array = (Lay.LabelLayoutData[])dataProvider2.Get(nodeCursor.Node);
                    for (int i = 0; i < array.Length; i++) {
                        Geo.YRectangle r = Translate(array[i].Bounds.BoundingBox, graph.GetCenter(node));
                        yrectangle = Union(yrectangle, r);
                    }
                }
                Geo.YRectangle boundingBox = graph.GetBoundingBox(node);
                // Only nodes whose halo or labels reach past their bounds get a Box.
                if (!boundingBox.Equals(yrectangle)) {
                    // Distance from each side of the node to the covering box. Example: bounds
                    // (0,0,30,20) and covering box (-5,-10,40,30) give top 10, bottom 0, left 5,
                    // right 5. Negative distances, where labels lie inside, become 0 in Box.
                    double top = boundingBox.Y - yrectangle.Y;
                    double bottom = yrectangle.Y + yrectangle.Height - boundingBox.Y - boundingBox.Height;
                    double left = boundingBox.X - yrectangle.X;
                    double right = yrectangle.X + yrectangle.Width - boundingBox.X - boundingBox.Width;
                    BoxLayout.Box value = boxLayout.CreateBox(node, top, bottom, left, right);
                    boxes.Set(node, value);
                }
            }
            nodeCursor.Next();
        }
    }

    /// <summary>
    /// Setting boxLayout to null keeps a second call from applying the results again.
    /// </summary>
    public virtual void ApplyBoxes() {
        if (boxLayout != null) {
            boxLayout.ApplyResults();
            boxLayout = null;
        }
    }
    
    /// <summary>
    /// For a padded node, strips the margins to recover the original rectangle and returns it
    /// widened by the halo. After it comes each label box, placed relative to the center of that
    /// inner rectangle. Any other node yields its bounding box alone.
    /// </summary>
    public virtual Algo.YList GetNodeBounds(
        Lay.LayoutGraph graph, Algo.Node node) {
        Algo.YList ylist = new Algo.YList();
        BoxLayout.Box box = boxes != null ? 
            (BoxLayout.Box)boxes.Get(node) : null;
        if (box != null && HasLabelsOrHalos(graph)) {
            Geo.YRectangle innerBox = RemoveMargins(graph.GetBoundingBox(node),
                box);
            Geo.YPoint center = GetCenter(innerBox);
            ylist.Add(AddHalo(innerBox,
                Lay.NodeHalo.GetHalo(graph, node)));
            Algo.IDataProvider dataProvider = graph.GetDataProvider(Lay.LabelLayoutKeys.NodeLabelLayoutDpKey);
            if (dataProvider != null && dataProvider.Get(node) != null) {
                Lay.LabelLayoutData[] array = (Lay.LabelLayoutData[])dataProvider.Get(node);
                if (array != null && array.Length != 0) {
                    for (int i = 0; i < array.Length; i++) {
                        Geo.YRectangle yrectangle = Translate(array[i].Bounds.BoundingBox,
                            center);
                        ylist.Add(yrectangle);
                    }
                }
            }
        } else {
            ylist.Add(graph.GetBoundingBox(node));
        }
        return ylist;
    }

    private static Geo.YRectangle AddHalo(
        Geo.YRectangle rectangle, Lay.NodeHalo halo) {
        // A null halo leaves the rectangle unchanged.
        if (halo == null) {
            return rectangle;
        }
        return new Geo.YRectangle(rectangle.OriginX - halo.left, rectangle.OriginY - halo.Top, rectangle.WidthValue +
            halo.left + halo.right, rectangle.HeightValue + halo.Top + halo.bottom);
    }

    /// <summary>
    /// Inverse of the padding: shrinks the rectangle by each side's margin. Example: (0,0,50,60)
    /// with T20 B20 L10 R10 gives (10,20,30,20).
    /// </summary>
    private static Geo.YRectangle RemoveMargins(Geo.YRectangle rectangle, BoxLayout.Box box) {
        double distUp = (double)box.TopMargin();
        double distDown = (double)box.BottomMargin();
        double distLeft = (double)box.LeftMargin();
        double distRight = (double)box.RightMargin();
        return new Geo.YRectangle(rectangle.X + distLeft, rectangle.Y + distUp,
            rectangle.Width - distLeft - distRight, rectangle.Height - distUp - distDown);
    }
    
    private static bool HasLabelsOrHalos(Lay.LayoutGraph graph) {
        return graph.GetDataProvider(Lay.LabelLayoutKeys.NodeLabelLayoutDpKey) !=
            null || Lay.NodeHalo.HasHalos(graph);
    }

    private static Geo.YPoint GetCenter(Geo.YRectangle rectangle) {
        return new Geo.YPoint(rectangle.X + rectangle.Width * 0.5, rectangle.Y +
            rectangle.Height * 0.5);
    }

    /// <summary>
    /// Treats the rectangle's origin as an offset from the given point; width and height are kept.
    /// </summary>
    private static Geo.YRectangle Translate(
        Geo.YRectangle rectangle, Geo.YPoint offset) {
        return new Geo.YRectangle(offset.X + rectangle.OriginX,
            offset.Y + rectangle.OriginY, rectangle.Width, rectangle.Height);
    }
    
    /// <summary>
    /// Smallest rectangle covering both inputs.
    /// </summary>
    private static Geo.YRectangle Union(
        Geo.YRectangle first, Geo.YRectangle second) {
        double minX = System.Math.Min(first.X, second.X);
        double maxX = System.Math.Max(first.X + first.Width, second.X +
            second.Width);
        double minY = System.Math.Min(first.Y, second.Y);
        double maxY = System.Math.Max(first.Y + first.Height, second.Y +
            second.Height);
        return new Geo.YRectangle(minX, minY, maxX - minX, maxY -
            minY);
    }

    // Nested types

    private sealed class ContainedKeyProvider : Algo.Util.DataProviderAdapter {
        private readonly Algo.IDataProvider keys;
        private readonly HashSet containedKeys;

        /// <summary>
        /// keyProvider gives each node's id; keySet holds the ids that count as contained.
        /// </summary>
        public ContainedKeyProvider(Algo.IDataProvider keyProvider, HashSet keySet) {
            keys = keyProvider;
            containedKeys = keySet;
        }

        /// <summary>
        /// True only for a non-null key found in the set; nodes without an id give false.
        /// </summary>
        public override bool GetBool(object dataHolder) {
            object obj = keys.Get(dataHolder);
            return obj != null && containedKeys.Contains(obj);
        }
    }
}

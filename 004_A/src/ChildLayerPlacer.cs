using System;
/// <summary>
/// Packs child subtrees into rows beside the parent by trying candidate widths and heights against
/// the given contours and recording each packing that fits.
/// </summary>
class ChildLayerPlacer : SegmentPlacer
{
    /// <summary>
    /// Static, so values set by one placement are shared by all instances until the next call
    /// overwrites them.
    /// </summary>
    private static int MAX_RIGHT_CONT;
    private static int MAX_BOTTOM_CONT;
    private zaldaNia.Algorithms.Geometry.YDimension treeDim;
    private zaldaNia.Algorithms.Node parent;
    private IntBuffer[] childrenExtents;
    private TreeLayoutContext reconcileInfo;
    private bool floatPackingFound;
    private zaldaNia.Algorithms.IDataProvider dataProvider;

	public override void  PlaceNode(zaldaNia.Algorithms.Node node, IntBuffer bottomCont, IntBuffer rightCont, IntBuffer[] diagCont, TreeLayoutContext reconcileInfo)
	{
		this.reconcileInfo = reconcileInfo;
		parent = node;
		
		setEnvironment(bottomCont, rightCont);
		initializeOutEdgeComparer(node);
		// Out-edges must be sorted first, because the child array follows that edge order.
		// childNodes[0] below requires at least one child.
		zaldaNia.Algorithms.Node[] childNodes = new zaldaNia.Algorithms.NodeList(node.GetSuccessorCursor()).ToNodeArray();
		collectChildExtents(childNodes, childrenExtents);
		int myHeight = getMaxChildHeight(childNodes);
		
		zaldaNia.Algorithms.Geometry.YDimension subtreeDim = getTreeDim(node);
		int myWidth = LangSupport.TruncateToInt(subtreeDim.Width);
		zaldaNia.Algorithms.Geometry.YDimension firstChildDim = reconcileInfo.GetScaledSize(childNodes[0]);
		
		// Scanning starts at the width of the parent plus its first child, which is the smallest
		// row that holds anything.
		int n = LangSupport.TruncateToInt(treeDim.Width + firstChildDim.Width);
		
		int n2 = LangSupport.TruncateToInt(subtreeDim.Height);
		
		long linearCompareTimeBound;
		// Large graphs whose sizes are not yet computed get 100 ms; all others get 10 s. On
		// timeout the packings marked so far are kept.
		if (reconcileInfo.GetLayoutGraph().N > 4000 && !reconcileInfo.sizesComputed)
		{
			linearCompareTimeBound = LangSupport.GetFixedTimeMillis() + 100;
		}
		else
		{
			linearCompareTimeBound = LangSupport.GetFixedTimeMillis() + 10000;
		}
		// make a 2 dimensional scan over all possible combinations of dimensions.
		for (int configAlongX = n; configAlongX < myWidth; configAlongX++)
		{
			if (LangSupport.GetFixedTimeMillis() > linearCompareTimeBound)
			{
				//Timed out, discontinue further refinement of packing, return current packing
				break;
			}
			scanConfigurations(childNodes, bottomCont, rightCont, myHeight, n2, configAlongX, diagCont);
		}
    }


    private void  setEnvironment(IntBuffer bottomCont, IntBuffer rightCont)
    {
        // The bottom contour's length bounds widths and the right contour's length bounds heights,
        // which is why the names look crossed.
        MAX_RIGHT_CONT = bottomCont.GetLength();
        MAX_BOTTOM_CONT = rightCont.GetLength();
		
        treeDim = reconcileInfo.GetScaledSize(parent);
		
        childrenExtents = new IntBuffer[parent.OutDegree];
        dataProvider = reconcileInfo.GetLayoutGraph().GetDataProvider(zaldaNia.Layout.Tree.TreeLayout.OutEdgeComparerDpKey);
    }

    private void initializeOutEdgeComparer(zaldaNia.Algorithms.Node node)
    {
        // A user comparer on OutEdgeComparerDpKey wins. When Enabled is set, the existing order is
        // kept; otherwise the context comparer is used, then the target order.
        if (dataProvider != null && dataProvider.Get(node) != null)
        {
            //Provided by the user using TreeLayout.OutEdgeComparerDpKey
            node.SortOutEdges((System.Collections.Generic.IComparer<object>) dataProvider.Get(node));
            return;
        }
        if (Enabled)
            return;
        if (reconcileInfo.GetOutEdgeComparer() != null)
        {
            node.SortOutEdges(reconcileInfo.GetOutEdgeComparer());
            return;
        }

        node.SortOutEdges(new TargetOrderComparer(this));
    }

    /// <summary>Obtains the summed dimensions of the tree rooted at the given node.</summary>
    /// <param name="node">The root of the tree whose dimensions are to be obtained.</param>
    /// <returns>a YDimension which holds the summed widths and heights of the tree rooted at node.</returns>
    private zaldaNia.Algorithms.Geometry.YDimension getTreeDim(zaldaNia.Algorithms.Node node)
    {
        zaldaNia.Algorithms.NodeList nl = new zaldaNia.Algorithms.NodeList(node);
        double w = 0.0, h = 0.0;
        while (!nl.IsEmpty())
        {
            zaldaNia.Algorithms.Node curr_node = nl.PopNode();
            zaldaNia.Algorithms.Geometry.YDimension curr_dim = reconcileInfo.GetScaledSize(curr_node);
            if (!reconcileInfo.HasFlag(curr_node))
            {
                w += curr_dim.Width;
                h += curr_dim.Height;
            }
            for (zaldaNia.Algorithms.Edge outEdge = curr_node.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
            {
                nl.Push(outEdge.Target);
            }
        }
        return new zaldaNia.Algorithms.Geometry.YDimension(w, h);
    }

    /// <summary>Tries to place the children subtrees in rows within a width of x, scanning all heights
    /// from vMin to vMax.</summary>
    /// <param name="childNodes">the children of the node.</param>
    /// <param name="bottomCont">the bottom contour.</param>
    /// <param name="rightCont">the right contour.</param>
    /// <param name="vMin">the lower limit of the scanned heights.</param>
    /// <param name="vMax">the upper limit of the scanned heights.</param>
    /// <param name="x">x refers to the width of the node as whole.
    /// This is the width of the node and all its children.</param>
    /// <param name="diagCont">the diagonal contours.</param>
    private void scanConfigurations(zaldaNia.Algorithms.Node[] childNodes, IntBuffer bottomCont, IntBuffer rightCont,
      int vMin, int vMax, int x, IntBuffer[] diagCont)
    {      
        // Children fill rows left to right starting at the parent's width. A child that does not
        // fit opens a new row, except the first child, which stops the scan for this y.
        for (int y = vMin; y < vMax; y++)
        {
            double width = treeDim.Width;
            // The 0.5 adds half-unit spacing per row and is rounded up when the packing is marked.
            double height = treeDim.Height + 0.5;

            double tentativeWidth = treeDim.Width;

            double rowTop = treeDim.Height;

            int currYCount = 1;

            int[] childrenLevels = new int[childNodes.Length];

            int childIndex = 0; /* Number of successfully placed nodes */

            for (int i = 0; i < childNodes.Length; i++)
            {
                zaldaNia.Algorithms.Node childNode = childNodes[i];
                IntBuffer childExtent = childrenExtents[i];
                int currChildHeight = childPackingHeight(childNode, y, childExtent);

                // A child whose profile has no entry at or below y cannot be packed at this
                // height, so the configuration is rejected.
                if (currChildHeight == Int32.MaxValue)
                {
                    width = Int32.MaxValue;
                    break;
                }

                int currChildWidth = childExtent.GetValue(currChildHeight);

                if (currChildHeight > x)
                {
                    break;
                }

                if (tentativeWidth + currChildHeight <= x)
                {
                    tentativeWidth += currChildHeight;
                    height = System.Math.Max(height, currChildWidth + rowTop + 0.5);
                }
                else
                {
                    if (childIndex != 0)
                    {
                        rowTop = height;
                        height += currChildWidth + 0.5;
                        width = System.Math.Max(width, tentativeWidth);
                        currYCount += 1;
                        tentativeWidth = (currChildHeight + treeDim.Width);
                    }
                    else
                    {
                        break;
                    }
                }
                childrenLevels[i] = currYCount;
                childIndex++;

	        }

            width = LangSupport.TruncateToInt(System.Math.Max(width, tentativeWidth));
            // Check bounding box constraints of tentative placement and if it is better
            if (width <= x //packing mustn't be greater than that allowed
                && height - treeDim.Height <= y
                && childIndex == parent.OutDegree //Should have all children present in packing
                && width < MAX_RIGHT_CONT
                && height < MAX_BOTTOM_CONT
                )
            {
                // the current location and dimensions are better.
                markPacking(parent, LangSupport.TruncateToInt(System.Math.Ceiling(height)), LangSupport.TruncateToInt(width) , y, currYCount, childNodes, childrenLevels,
                  bottomCont, rightCont, diagCont);
                // Reset so the next accepted packing records its own child levels.
                floatPackingFound = false;
            }
        }
    }

    public override void ClipRanges(int x, int y, IntBuffer bottomCont, IntBuffer rightCont, IntBuffer[] diagCont)
    {
        throw new System.InvalidOperationException("This method should not be called");
    }

    /// <summary>Sets the best placement. This updates the offsets and contours for both the
    /// node and the contours of its childen.</summary>
    /// <param name="node">the node to pack configuration for</param>
    /// <param name="height">the height of the packing rectangle of the computed configuration</param>
    /// <param name="par_width">the width of the packing rectangle of the computed configuration</param>
    /// <param name="y">the y location within the contours.</param>
    /// <param name="cnt">the number of levels the children occupy.</param>
    /// <param name="childNodes">the children of the node</param>
    /// <param name="levels">the levels at which each child appears in the packing</param>
    private void markPacking(zaldaNia.Algorithms.Node node,
      int height, int par_width, int y, int cnt,
      zaldaNia.Algorithms.Node[] childNodes, int[] levels,
      IntBuffer bottomCont, IntBuffer rightCont, IntBuffer[] diagCont)
    {

        zaldaNia.Algorithms.INodeMap depthsMap = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();

        // Walks the widths from par_width on and stops where the existing right contour is already
        // at least this height, so only improvements are written.
        for (int i = par_width; i < MAX_BOTTOM_CONT; i++)
        {
            if (height >= rightCont.GetValue(i))
            {
                break;
            }
            if (!floatPackingFound)
            {
                // Child levels are stored in depthsMap only on the first pass of this loop; later
                // indices share the same map.
                floatPackingFound = findDepthsForIteratedPacking(childNodes, levels, depthsMap);
            }
            diagCont[FirstSlot].SetValue(i, 3);
            reconcileInfo.SetPrimaryOffset(y, i, node);
            reconcileInfo.SetChildMap(i, depthsMap, node);
            reconcileInfo.SetSecondaryOffset(cnt, i, node);
            rightCont.SetValue(i, System.Math.Min(rightCont.GetValue(i), height));
        }

        // Mirrors the loop above for the bottom contour, keyed by height.
        for (int i = height; i < MAX_RIGHT_CONT; i++)
        {
            if (par_width >= bottomCont.GetValue(i))
            {
                break;
            }
            diagCont[SecondSlot].SetValue(i, 3);
            bottomCont.SetValue(i, System.Math.Min(bottomCont.GetValue(i), par_width));
        }
    }

    private static bool findDepthsForIteratedPacking(zaldaNia.Algorithms.Node[] childNodes, int[] levels, zaldaNia.Algorithms.INodeMap depthsMap)
    {
        for (int i = 0; i < childNodes.Length; i++)
        {
            depthsMap.SetInt(childNodes[i], levels[i]);
        }
        return true;
    }

    private void collectChildExtents(zaldaNia.Algorithms.Node[] childNodes, IntBuffer[] extents)
    {
        for (int i = 0; i < childNodes.Length; i++)
        {
            extents[i] = reconcileInfo.GetLeftProfile(childNodes[i]);
        }
    }

    /// <summary>Sets the dimensions and placing details, and cumulative dimensions (if applicable) of the subtree rooted at
    /// node.</summary>
    /// <param name="node">the node to be packed.</param>
    /// <param name="dimension">dimension is the referred dimension of the node
    /// to be packed.</param>
    /// <param name="target">associations with the node, needed for assigning dimensions, etc.</param>
    public override void ApplyDimension(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Geometry.YDimension dimension, TreeLayoutContext target)
	{
		zaldaNia.Algorithms.Node parentNode = node.GetPredecessorCursor().Node;
		
		IntBuffer currNodeExtent = target.GetLeftProfile(node);
		
		IntBuffer[] childrenExtents = target.GetProfileSlots(node);
		
		int referredWidth = LangSupport.TruncateToInt(dimension.Width);
		int packingPoint = target.GetPrimaryOffset(referredWidth, parentNode);
		
		// Recomputes the width from the offset stored for the parent during marking, and reads the
		// height from the child's profile at that width.
		int actualWidth = childPackingHeight(node, packingPoint, currNodeExtent);
		int actualHeight = currNodeExtent.GetValue(actualWidth);
		
		int placement = childrenExtents[SecondSlot].GetValue(actualHeight);
		
		//Setting dimensions..
		target.SetLayoutSize(node, new zaldaNia.Algorithms.Geometry.YDimension(actualWidth, actualHeight));
		
		//Setting placement..
		target.SetNodeKind(node, placement);
		
		// Kind 3 marks a row packing. Only then are the stored row levels copied to the children
		// as ranks.
		if (placement == 3)
		{
			zaldaNia.Algorithms.INodeMap depthsMap = target.GetChildMap(actualWidth, node);
			zaldaNia.Algorithms.INodeCursor childrenCursor = node.GetSuccessorCursor();
			while (childrenCursor.Ok)
			{
				zaldaNia.Algorithms.Node child = childrenCursor.Node;
				target.SetRank(child, depthsMap.GetInt(child));
				childrenCursor.Next();
			}
		}
	}
	
	/// <summary>Returns the number of sides along which this class might pack.</summary>
	/// <returns>an integer value describing the sides along which this model class
	/// packs.</returns>
	public override int ComputeOffset()
	{
		return 3;
	}

    /// <summary>Obtains the maximum height of the children of the node.
    /// This is the maximum height of all the children along with the height of the node.
    /// This excludes the possibility of a diagonal placement.
    /// </summary>
    /// <param name="children">The children whose maximum heights are to be computed</param>
    /// <returns>the maximum height of all the children along with the height of the node specified.</returns>
    private int getMaxChildHeight(zaldaNia.Algorithms.Node[] children)
    {
        // Starts from the parent height, so a node whose children are all lower returns the parent
        // height.
        int max = LangSupport.TruncateToInt(treeDim.Height);
        for (int i = 0; i < children.Length; i++)
        {
            zaldaNia.Algorithms.Node child = children[i];
            IntBuffer extent = reconcileInfo.GetLeftProfile(child);
            int val = LangSupport.TruncateToInt(extent.GetValue(extent.GetLength() - 1) + treeDim.Height);
            max = System.Math.Max(max, val);
        }
        return max;
    }

    /// <summary>Returns the packing height based on the compact contour extent of the child
    /// and the y value specified using the contour of the child specified, to be used to get all
    /// contour values of the subtree of the child packed within a width of x.
    /// </summary>
    /// <param name="child">the child node rooted whose subtree is to be packed</param>
    /// <param name="y">the packing point</param>
    /// <param name="extent">the contour extent of the child</param>
    /// <returns>the height to be used to pack the subtree within a width of x</returns>
    private int childPackingHeight(zaldaNia.Algorithms.Node child, int y,
      IntBuffer extent)
    {
        // A leaf's packing size is its own scaled width, whatever y is.
        if (child.OutDegree == 0)
        {
            return LangSupport.TruncateToInt(reconcileInfo.GetScaledSize(child).Width);
        }
        else
        {
            //Use index 1, since child will not have a value at position 0 (since width/height can't be 0)
            int i = 1;
            for (; i < extent.GetLength(); i++)
            {
                if (extent.GetValue(i) != Int32.MaxValue && extent.GetValue(i) <= y)
                    return i;
            }
            return Int32.MaxValue;
        }
    }

    private class TargetOrderComparer : System.Collections.Generic.IComparer<object>
    {
        private readonly ChildLayerPlacer placer;

        internal TargetOrderComparer(ChildLayerPlacer placer)
        {
            this.placer = placer;
        }

        public virtual int Compare(object edge1, object edge2)
        {
            zaldaNia.Algorithms.Edge e1 = (zaldaNia.Algorithms.Edge) edge1;
            zaldaNia.Algorithms.Edge e2 = (zaldaNia.Algorithms.Edge) edge2;
            zaldaNia.Algorithms.Node target1 = e1.Target;
            zaldaNia.Algorithms.Node target2 = e2.Target;
            // The arguments are swapped, so targets with a larger first left value sort first.
            return zaldaNia.Algorithms.Util.Comparers.CompareInts(placer.reconcileInfo.GetFirstLeftValue(target2), placer.reconcileInfo.GetFirstLeftValue(target1));
        }
    }
}

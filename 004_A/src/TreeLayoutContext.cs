/*
 * Holds the per-node working data for a tree layout pass over a LayoutGraph: subtree sizes, sizes
 * scaled to whole units, left and right profile buffers, offset arrays, child maps, node kinds and
 * ranks. The constructor finds the root and computes subtree sizes. It then finds the smallest and
 * largest node extent, stores each node's scaled size, and sets the depth limits from the node
 * count. After that, the getters and setters only read and write each node's lazily created
 * record. Cleanup removes attached providers still registered on the graph and disposes the node
 * map, so it comes after the last use of the context.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Tree;

internal class TreeLayoutContext {
	private readonly LayoutGraph graph;

	/// <summary>
	/// Maps each node to its NodeData record; it is created from the graph in the constructor and
	/// disposed in Cleanup.
	/// </summary>
	private readonly INodeMap nodeDataMap;

	/// <summary>
	/// Per-node boolean source read by HasFlag.
	/// </summary>
	private readonly IDataProvider flagProvider;

	private readonly Node rootNode;

	private IComparer<object> outEdgeComparer;

	/// <summary>
	/// After ComputeNodeSizes both limits equal the node count plus one; leftDepthLimit also sizes
	/// the offset and child-map arrays created on first write.
	/// </summary>
	private int leftDepthLimit;

	private int rightDepthLimit;

	private bool compactMode;

	private TreeLayout treeLayout;

	private const double UnitScale = 1.0;

	private const double DepthFactor = 1.0;

	/// <summary>
	/// Keys of data providers that Cleanup removes from the graph if they are still registered
	/// there.
	/// </summary>
	internal YList attachedDataProviders;

	/// <summary>
	/// Set once ComputeNodeSizes has filled the extents and every node's scaled size.
	/// </summary>
	internal bool sizesComputed;

	/// <summary>
	/// Smallest and largest of all node widths and heights, used to turn sizes into unit counts and
	/// back.
	/// </summary>
	internal double minNodeSize;

	internal double maxNodeSize;

	internal TreeLayoutContext(LayoutGraph layoutGraph, IDataProvider flags, TreeLayout layout) {
		graph = layoutGraph;
		rootNode = Trees.GetRoot(graph);
		flagProvider = flags;
		treeLayout = layout;
		attachedDataProviders = new YList();
		nodeDataMap = layoutGraph.CreateNodeMap();
		outEdgeComparer = layout.DefaultOutEdgeComparer;
		// Order matters: the size steps store into records through GetData, and ComputeNodeSizes
		// sets the depth limits that the offset and child-map setters use for array length.
		ComputeSubtreeSizes();
		ComputeNodeSizes();
		SetCompactMode(false);
	}

	internal virtual bool HasFlag(Node node) {
		return flagProvider.GetBool(node);
	}

	/// <summary>
	/// Trees.GetSubTreeSizes fills an int array indexed by node index; each count is then copied
	/// into that node's record.
	/// </summary>
	private void ComputeSubtreeSizes() {
		INodeMap indexNodeMap = Maps.CreateIndexNodeMap(new int[graph.NodeCount]);
		Trees.GetSubTreeSizes(graph, indexNodeMap);
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok) {
			Node node = nodeCursor.Node;
			GetData(node).SubtreeSize = indexNodeMap.GetInt(node);
			nodeCursor.Next();
		}
	}

	/// <summary>
	/// Creates the record on first access, so accessors work for any node of the graph; a fresh
	/// record's fields are null or zero.
	/// </summary>
	private NodeData GetData(Node node) {
		NodeData result = (NodeData)nodeDataMap.Get(node);
		if (result == null) {
			result = new NodeData();
			nodeDataMap.Set(node, result);
		}
		return result;
	}

	public virtual void Cleanup() {
		IToggleable iterator = attachedDataProviders.GetForwardIterator();
		while (iterator.IsEnabled()) {
			object obj = iterator.GetValue();
			if (graph.GetDataProvider(obj) != null) {
				graph.RemoveDataProvider(obj);
			}
		}
		graph.DisposeNodeMap(nodeDataMap);
	}

	/// <summary>
	/// Two passes are needed because scaling a node requires the final min and max. Example: nodes
	/// of 20x40 and 60x30 give min 20 and max 60.
	/// </summary>
	private void ComputeNodeSizes() {
		// A large start value, so the first node's extent replaces it; with no nodes, min keeps
		// this value and max stays 0.
		minNodeSize = 2.147483647E+09;
		maxNodeSize = 0.0;
		INodeCursor nodeCursor = graph.GetNodeCursor();
		Node node;
		INodeLayout nodeLayout;
		while (nodeCursor.Ok) {
			node = nodeCursor.Node;
			nodeLayout = graph.GetNodeLayout(node);
			minNodeSize = Math.Min(minNodeSize, nodeLayout.Height);
			minNodeSize = Math.Min(minNodeSize, nodeLayout.Width);
			maxNodeSize = Math.Max(maxNodeSize, nodeLayout.Height);
			maxNodeSize = Math.Max(maxNodeSize, nodeLayout.Width);
			nodeCursor.Next();
		}
		INodeCursor nodeCursor2 = graph.GetNodeCursor();
		while (nodeCursor2.Ok) {
			Node node2 = nodeCursor2.Node;
			YDimension dimension = graph.GetSize(node2);
			GetData(node2).ScaledSize = NormalizeSize(dimension);
			nodeCursor2.Next();
		}
		// Both limits are the node count plus one, e.g. 7 nodes give 8.
		leftDepthLimit = LangSupport.TruncateToInt(1.0 * graph.N) + 1;
		rightDepthLimit = LangSupport.TruncateToInt(1.0 * graph.N) + 1;
		sizesComputed = true;
	}

	internal virtual YDimension NormalizeNodeSize(IntRectangle rectangle) {
		return NormalizeSize(new YDimension(rectangle.Width, rectangle.Height));
	}

	/// <summary>
	/// Maps each dimension to a unit count. Below min gives 1, and above max gives the ceiling of
	/// value over max. Within range it gives the ceiling of 1 plus num2 times the distance from
	/// min. Since num2 comes out as 0 here, in-range values give 1. Example with min 20 and max 60:
	/// width 150 gives ceil(2.5) = 3, and width 40 gives 1.
	/// </summary>
	internal virtual YDimension NormalizeSize(YDimension size) {
		double num = maxNodeSize - minNodeSize;
		double num2 = 0.0;
		// Skips the division when every node has the same extent, so num2 stays 0.
		if (num != 0.0) {
			num2 = 0.0 / num;
		}
		double num3;
		if (size.WidthValue < minNodeSize) {
			num3 = 1.0;
		} else if (size.WidthValue > maxNodeSize) {
			num3 = Math.Ceiling(1.0 * size.WidthValue / maxNodeSize);
		} else {
			num3 = Math.Ceiling(1.0 + num2 * (size.WidthValue - minNodeSize));
		}
		double num4;
		if (size.HeightValue < minNodeSize) {
			num4 = 1.0;
		} else if (size.HeightValue > maxNodeSize) {
			num4 = Math.Ceiling(1.0 * size.HeightValue / maxNodeSize);
		} else {
			num4 = Math.Ceiling(1.0 + num2 * (size.HeightValue - minNodeSize));
		}
		return new YDimension(num3, num4);
	}

	/// <summary>
	/// Reverses the unit mapping. A count below 1 becomes minNodeSize, and above 1 becomes the
	/// ceiling of maxNodeSize times the count. Exactly 1 gives the ceiling of maxNodeSize because
	/// num is 0. Example: max 60 and count 3 give 180.
	/// </summary>
	internal virtual YDimension DenormalizeSize(YDimension size) {
		double num = 0.0;
		double num2;
		if (size.WidthValue < 1.0) {
			num2 = minNodeSize;
		} else if (size.WidthValue > 1.0) {
			num2 = Math.Ceiling(maxNodeSize * size.WidthValue / 1.0);
		} else {
			num2 = Math.Ceiling(maxNodeSize - num * (1.0 - size.WidthValue));
		}
		double num3;
		if (size.HeightValue < 1.0) {
			num3 = minNodeSize;
		} else if (size.HeightValue > 1.0) {
			num3 = Math.Ceiling(maxNodeSize * size.HeightValue / 1.0);
		} else {
			num3 = Math.Ceiling(maxNodeSize - num * (1.0 - size.HeightValue));
		}
		return new YDimension(num2, num3);
	}

	/// <summary>
	/// Copies each node's stored profiles into the caller's arrays at the same position; both
	/// arrays must be at least nodes.Length long.
	/// </summary>
	internal virtual void GetProfiles(Node[] nodes, IntBuffer[] leftProfiles, IntBuffer[] rightProfiles) {
		for (int i = 0; i < nodes.Length; i++) {
			NodeData data = GetData(nodes[i]);
			rightProfiles[i] = data.RightProfile;
			leftProfiles[i] = data.LeftProfile;
		}
	}

	/// <summary>
	/// A slot holding int.MaxValue counts as empty and is answered with leftDepthLimit + 1; with no
	/// profile passed, the node's stored right profile is read.
	/// </summary>
	internal virtual int GetLeftOffset(Node node, int index, IntBuffer profile) {
		if (profile != null) {
			if (profile.GetValue(index) == int.MaxValue) {
				return leftDepthLimit + 1;
			}
			return profile.GetValue(index);
		}
		IntBuffer buffer = GetRightProfile(node);
		if (buffer.GetValue(index) == int.MaxValue) {
			return leftDepthLimit + 1;
		}
		return buffer.GetValue(index);
	}

	/// <summary>
	/// Same scheme with rightDepthLimit, falling back to the node's stored left profile.
	/// </summary>
	internal virtual int GetRightOffset(Node node, int index, IntBuffer profile) {
		if (profile != null) {
			if (profile.GetValue(index) == int.MaxValue) {
				return rightDepthLimit + 1;
			}
			return profile.GetValue(index);
		}
		IntBuffer buffer = GetData(node).LeftProfile;
		if (buffer.GetValue(index) == int.MaxValue) {
			return rightDepthLimit + 1;
		}
		return buffer.GetValue(index);
	}

	internal virtual int GetLeftDepthLimit() {
		return leftDepthLimit;
	}

	internal virtual int GetRightDepthLimit() {
		return rightDepthLimit;
	}

	internal virtual IntBuffer GetRightProfile(Node node) {
		return GetData(node).RightProfile;
	}

	internal virtual void SetRightProfile(Node node, IntBuffer profile) {
		GetData(node).RightProfile = profile;
	}

	internal virtual IntBuffer GetLeftProfile(Node node) {
		return GetData(node).LeftProfile;
	}

	internal virtual void SetLeftProfile(Node node, IntBuffer profile) {
		GetData(node).LeftProfile = profile;
	}

	internal virtual IntBuffer[] GetProfileSlots(Node node) {
		return GetData(node).ProfileSlots;
	}

	internal virtual void SetProfileSlots(Node node, IntBuffer[] slots) {
		GetData(node).ProfileSlots = slots;
	}

	internal virtual YDimension GetScaledSize(Node node) {
		return GetData(node).ScaledSize;
	}

	internal virtual Node GetRootNode() {
		return rootNode;
	}

	internal virtual LayoutGraph GetLayoutGraph() {
		return graph;
	}

	/// <summary>
	/// Allocates leftDepthLimit entries on first write, so index must be below that limit;
	/// GetSecondaryOffset before any write indexes a null array.
	/// </summary>
	internal virtual void SetSecondaryOffset(int value, int index, Node node) {
		NodeData data = GetData(node);
		int[] array = data.SecondaryOffsets;
		if (array == null) {
			array = new int[leftDepthLimit];
			data.SecondaryOffsets = array;
		}
		array[index] = value;
	}

	internal virtual int GetSecondaryOffset(int index, Node node) {
		return GetData(node).SecondaryOffsets[index];
	}

	/// <summary>
	/// Same lazy allocation and index range as SetSecondaryOffset.
	/// </summary>
	internal virtual void SetPrimaryOffset(int value, int index, Node node) {
		NodeData data = GetData(node);
		int[] array = data.PrimaryOffsets;
		if (array == null) {
			array = new int[leftDepthLimit];
			data.PrimaryOffsets = array;
		}
		array[index] = value;
	}

	/// <summary>
	/// Same lazy allocation and index range as the offset setters; GetChildMap needs a prior write
	/// for the node.
	/// </summary>
	internal virtual void SetChildMap(int index, INodeMap map, Node node) {
		NodeData data = GetData(node);
		INodeMap[] array = data.ChildMaps;
		if (array == null) {
			array = new INodeMap[leftDepthLimit];
			data.ChildMaps = array;
		}
		array[index] = map;
	}

	internal virtual INodeMap GetChildMap(int index, Node node) {
		return GetData(node).ChildMaps[index];
	}

	internal virtual int GetPrimaryOffset(int index, Node node) {
		return GetData(node).PrimaryOffsets[index];
	}

	internal virtual IComparer<object> GetOutEdgeComparer() {
		return outEdgeComparer;
	}

	internal virtual void SetOutEdgeComparer(IComparer<object> comparer) {
		outEdgeComparer = comparer;
	}

	internal virtual TreeLayout GetTreeLayout() {
		return treeLayout;
	}

	/// <summary>
	/// Scans from index 0 and returns the first slot that is not int.MaxValue; an empty or
	/// all-empty profile gives 0.
	/// </summary>
	internal virtual int GetFirstLeftValue(Node node) {
		IntBuffer buffer = GetLeftProfile(node);
		for (int i = 0; i < buffer.GetLength(); i++) {
			if (buffer.GetValue(i) != int.MaxValue) {
				return buffer.GetValue(i);
			}
		}
		return 0;
	}

	internal virtual int GetFirstRightValue(Node node) {
		IntBuffer buffer = GetRightProfile(node);
		for (int i = 0; i < buffer.GetLength(); i++) {
			if (buffer.GetValue(i) != int.MaxValue) {
				return buffer.GetValue(i);
			}
		}
		return 0;
	}

	internal virtual void SetNodeKind(Node node, int kind) {
		GetData(node).NodeKind = kind;
	}

	internal virtual int GetNodeKind(Node node) {
		return GetData(node).NodeKind;
	}

	internal virtual void SetLayoutSize(Node node, YDimension size) {
		GetData(node).LayoutSize = size;
	}

	internal virtual YDimension GetLayoutSize(Node node) {
		return GetData(node).LayoutSize;
	}

	/// <summary>
	/// Scales the subtree count by leftDepthLimit over the node count, rounding up. Example:
	/// subtree 3 in a 7-node graph with limit 8 gives ceil(3.43) = 4.
	/// </summary>
	internal virtual int GetScaledSubtreeSize(Node node) {
		return LangSupport.TruncateToInt(Math.Ceiling((double)GetData(node).SubtreeSize * ((double)leftDepthLimit / (double)graph.N)));
	}

	internal virtual void SetCompactMode(bool compact) {
		compactMode = compact;
	}

	internal virtual void SetRank(Node node, int rank) {
		GetData(node).Rank = rank;
	}

	internal virtual int GetRank(Node node) {
		return GetData(node).Rank;
	}

	internal virtual bool IsCompactMode() {
		return compactMode;
	}

	/// <summary>
	/// Per-node record stored in nodeDataMap and reached only through GetData.
	/// </summary>
	private class NodeData {
		internal int[] PrimaryOffsets;

		internal int[] SecondaryOffsets;

		internal int SubtreeSize;

		internal IntBuffer LeftProfile;

		internal IntBuffer RightProfile;

		internal IntBuffer[] ProfileSlots;

		internal INodeMap[] ChildMaps;

		internal YDimension ScaledSize;

		internal YDimension LayoutSize;

		internal int NodeKind;

		internal int Rank;

		public NodeData() {
		}
	}
}

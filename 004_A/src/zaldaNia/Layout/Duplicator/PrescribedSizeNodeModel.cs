/*
 * Derives a shared subdivision count and per-node full and shrunken sizes in grid units. These
 * come from each born node's size, insets, node distance and per-side ranges. InitModel makes two
 * passes. The first finds the smallest cell diameter any node allows, which fixes subdivisions.
 * The second stores a full-size Table and a shrunken Table per born node. GetBendCount and
 * GetBendModel read the full width and height, GetMinBends and GetMaxBends read the shrunken ones,
 * and GetSlope returns subdivisions. Dispose frees the three maps InitModel creates.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Layout.Duplicator {
	internal sealed class PrescribedSizeNodeModel : NodeModel {

		private NodeMap bornNodesMap;
		/// <summary>
		/// Set for every node in the graph, so IsIncludedInBornNode reads a flag instead of
		/// querying the born-node map.
		/// </summary>
		private INodeMap bornNodeFlags;
		private INodeMap nodeToSizeMap;
		private INodeMap nodeToShrinkedSizeMap;
		/// <summary>
		/// Number of cells each granularity unit is split into; zero until InitModel runs.
		/// </summary>
		private int subdivisions;

		/// <summary>
		/// Controls at what granularity the output size of the algorithm is measured.
		/// </summary>
		private int granularity;

		public PrescribedSizeNodeModel(int granularity) {
			this.granularity = granularity;
		}

		public void InitModel(NodeMap bornNodesMap) {
			Tracer.Trace(this, "Prescribed size model !");
			this.bornNodesMap = bornNodesMap;
			LayoutGraph theLayoutGraph = (LayoutGraph) bornNodesMap.Graph;
			bornNodeFlags = theLayoutGraph.CreateNodeMap();
			nodeToSizeMap = theLayoutGraph.CreateNodeMap();
			nodeToShrinkedSizeMap = theLayoutGraph.CreateNodeMap();
			// Starts at granularity, so a node without counts never raises the cell size above one
			// granularity unit.
			double minNodeDiameter = granularity;
			IDataProvider distances = theLayoutGraph.GetDataProvider(NodeDistanceKeys.DistanceDpKey);
			IDataProvider insetsProvider = theLayoutGraph.GetDataProvider(NodeInsets.DpKey);

			for (INodeCursor nc = theLayoutGraph.GetNodeCursor(); nc.Ok; nc.Next()) {
				Node n = nc.Node;
				if (!bornNodesMap.ContainsKey(n)) {
					bornNodeFlags.SetBool(n, false);
					continue;
				}
				bornNodeFlags.SetBool(n, true);
				int[][] ranges = bornNodesMap.GetSideRanges(n);
				int[] counts = new int[4];
				// If entries 0 and 2 of a side range are equal, that value is the count. Otherwise
				// the count is the larger of the two minus (1 − entry 1), floored at 0; {2,0,5}
				// gives 4 and {2,1,5} gives 5.
				for (int j = 0; j < 4; j++) {
					int low = ranges[j][0];
					int high = ranges[j][2];
					if (low == high) {
						counts[j] = low;
					} else {
						counts[j] = Math.Max(0, Math.Max(low, high) - (1 - ranges[j][1]));
					}
				}
				int distance = 0;
				if (distances != null) {
					distance = distances.GetInt(n);
				}
				int top = 0;
				int bottom = 0;
				int left = 0;
				int right = 0;
				if (insetsProvider != null) {
					NodeInsets.Insets insets = (NodeInsets.Insets) insetsProvider.Get(n);
					if (insets != null) {
						top = insets.GetTop();
						bottom = insets.GetBottom();
						left = insets.GetLeft();
						right = insets.GetRight();
					}
				}
				int verticalCount = Math.Max(counts[1], counts[3]);
				int horizontalCount = Math.Max(counts[0], counts[2]);
				double halfWidth = (theLayoutGraph.GetWidth(n) - left - right) / 2d;
				double halfHeight = (theLayoutGraph.GetHeight(n) - top - bottom) / 2d;
				// Caps distance at the smaller inner half-extent so neither half goes negative.
				// Half-sizes 7.5 and 12 with distance 10 give distance 7, leaving 0.5 and 5.
				if (distance > Math.Min(halfWidth, halfHeight)) {
					distance = MathUtil.ToInt(Math.Floor(Math.Min(halfWidth, halfHeight)));
				}
				halfWidth -= distance;
				halfHeight -= distance;
				// A side with zero count keeps this huge ratio, so it never lowers
				// minNodeDiameter.
				double widthRatio = 2147483647.0;
				double heightRatio = 2147483647.0;
				if (verticalCount > 0) {
					heightRatio = halfHeight / verticalCount;
				}
				if (heightRatio < minNodeDiameter) {
					minNodeDiameter = heightRatio;
				}
				if (horizontalCount > 0) {
					widthRatio = halfWidth / horizontalCount;
				}
				if (widthRatio < minNodeDiameter) {
					minNodeDiameter = widthRatio;
				}
			}

			// Zero is replaced by 1 to keep the divisions below finite. Values above 1 are
			// floored, and values up to 1 snap to a unit fraction: 0.4 becomes 1/ceil(2.5) = 1/3.
			if (minNodeDiameter == 0d) {
				minNodeDiameter = 1d;
			}
			if (minNodeDiameter > 1d) {
				minNodeDiameter = Math.Floor(minNodeDiameter);
			} else {
				minNodeDiameter = 1d / Math.Ceiling(1d / minNodeDiameter);
			}
			// With granularity 10 and diameter 3, subdivisions is ceil(10/3) = 4 and the diameter
			// becomes 2.5, which divides granularity exactly.
			subdivisions = MathUtil.ToInt(Math.Ceiling(granularity / minNodeDiameter));
			minNodeDiameter = (double) granularity / (double) subdivisions;

			for (INodeCursor nc = theLayoutGraph.GetNodeCursor(); nc.Ok; nc.Next()) {
				Node n = nc.Node;
				if (!bornNodesMap.ContainsKey(n)) {
					continue;
				}
				int distance = 0;
				if (distances != null) {
					distance = distances.GetInt(n);
				}
				int top = 0;
				int bottom = 0;
				int left = 0;
				int right = 0;
				if (insetsProvider != null) {
					NodeInsets.Insets insets = (NodeInsets.Insets) insetsProvider.Get(n);
					if (insets != null) {
						top = insets.GetTop();
						bottom = insets.GetBottom();
						left = insets.GetLeft();
						right = insets.GetRight();
					}
				}
				// Uses the full half-extents here; insets only bound the distance cap below.
				double halfWidth = theLayoutGraph.GetWidth(n) / 2d;
				double halfHeight = theLayoutGraph.GetHeight(n) / 2d;
				// Full size is twice the rounded-up half-extent in granularity units; half-width
				// 25 with granularity 10 gives 6.
				int width = MathUtil.ToInt(Math.Ceiling(halfWidth / granularity)) * 2;
				int height = MathUtil.ToInt(Math.Ceiling(halfHeight / granularity)) * 2;
				double innerHalfSize = Math.Min((2d * halfWidth - left - right) / 2d, (2d * halfHeight - top - bottom) / 2d);
				if (distance > innerHalfSize) {
					distance = MathUtil.ToInt(Math.Floor(innerHalfSize));
				}
				// Full size in sub-cells halved, minus the sub-cells covering the half-extent less
				// distance. Width 6, subdivisions 4, half-width 25, distance 5 and diameter 2.5
				// give 12 − ceil(20/2.5) = 4.
				int shrunkenWidth = MathUtil.ToInt(width * subdivisions / 2 - Math.Ceiling((halfWidth - distance) / minNodeDiameter));
				int shrunkenHeight = MathUtil.ToInt(height * subdivisions / 2 - Math.Ceiling((halfHeight - distance) / minNodeDiameter));
				nodeToShrinkedSizeMap.Set(n, new Table(shrunkenWidth, shrunkenHeight));
				nodeToSizeMap.Set(n, new Table(width, height));
			}
		}

		public bool IsFixed() {
			return false;
		}

		/// <summary>
		/// Reads the flags from InitModel, so valid only after it.
		/// </summary>
		public bool IsIncludedInBornNode(Node n) {
			return bornNodeFlags.GetBool(n);
		}
			
		public int GetBendCount(Node node) {
			Table table = (Table) nodeToSizeMap.Get(node);
			return table.width; 
		}

		public int GetBendModel(Node node) {
			Table table = (Table) nodeToSizeMap.Get(node);
			return table.height;
		}

		/// <summary>
		/// Min and max bends are the shrunken width and height from the second pass of InitModel.
		/// </summary>
		public int GetMinBends(Node node) {
			Table table = (Table) nodeToShrinkedSizeMap.Get(node);
			return table.width;
		}

		public int GetMaxBends(Node node) {
			Table table = (Table) nodeToShrinkedSizeMap.Get(node);
			return table.height;
		}

		public bool HasBends() {
			return true;
		}

		public int GetStepSize() {
			return 1;
		}

		public void Dispose() {
			bornNodesMap.Graph.DisposeNodeMap(bornNodeFlags);
			bornNodesMap.Graph.DisposeNodeMap(nodeToSizeMap);
			bornNodesMap.Graph.DisposeNodeMap(nodeToShrinkedSizeMap);
		}

		public bool ShallFindExactCoordinates(Node n) {
			return IsIncludedInBornNode(n);
		}

		/// <summary>
		/// The slope is the subdivision count, so it changes with granularity and the tightest
		/// node.
		/// </summary>
		public double GetSlope() {
			return subdivisions;
		}

	}
}

/*
 * Gives each node in the born-node map a grid size derived from its four side counts, and resizes
 * that node in the layout graph to match. InitModel must run first. It stores a Table per born
 * node in a node map, which GetBendCount and GetBendModel read back as width and height, and which
 * Dispose releases. IsIncludedInBornNode and ShallFindExactCoordinates check the born-node map;
 * every other query returns a constant.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Layout.Duplicator {
	internal sealed class BigNodeModel : NodeModel {

		private NodeMap bornNodesMap;
		private INodeMap nodeToSizeMap;
		private int size;

		public BigNodeModel(int size) {
			this.size = size;
		}

		public void InitModel(NodeMap bornNodesMap) {
			Tracer.Trace( this, "Big Node Model !" );
			this.bornNodesMap = bornNodesMap;
			LayoutGraph graph = (LayoutGraph) bornNodesMap.Graph;
			nodeToSizeMap = bornNodesMap.Graph.CreateNodeMap();

			// Only nodes present in the born-node map get a Table and a new size; all other nodes
			// keep their size and have no entry.
			for (INodeCursor nc = bornNodesMap.Graph.GetNodeCursor(); nc.Ok; nc.Next()) {
				Node n = nc.Node;
				if (bornNodesMap.ContainsKey(n)) {
					Table row;
					int[] buf = bornNodesMap.GetSideCounts(n);
					// If any side count exceeds 1, width is the larger of sides 0 and 2 and height
					// the larger of sides 1 and 3, each reduced by one when positive; counts
					// {3,2,1,0} give width 2, height 1. Otherwise the node gets 0×0.
					if (buf[0] > 1 || buf[1] > 1 || buf[2] > 1 || buf[3] > 1) {
						int height = buf[1] > buf[3] ? buf[1] : buf[3];
						int width = buf[0] > buf[2] ? buf[0] : buf[2];
						if (height > 0) {
							height--;
						}
						if (width > 0) {
							width--;
						}
						row = new Table(width, height);
					} else {
						row = new Table(0,0);
					}
					nodeToSizeMap.Set(n, row);
					// Each dimension becomes cells times size plus half a size, using integer
					// division; with size 10 and width 2 the width is 25.
					graph.SetSize(n, row.width * this.size + this.size/2, row.height * this.size + this.size/2);
				}
			}
		}

		public bool IsFixed() {
			return false;
		}

		public bool IsIncludedInBornNode(Node n) { 
			return bornNodesMap.ContainsKey(n); 
		}
			
		/// <summary>
		/// Valid only for nodes that InitModel stored a Table for.
		/// </summary>
		public int GetBendCount(Node e) {
			Table table = (Table) nodeToSizeMap.Get(e);
			return table.width;
		}

		public int GetBendModel(Node e) {
			Table table = (Table) nodeToSizeMap.Get(e);
			return table.height;
		}

		public bool HasBends() {
			return false;
		}

		public int GetMinBends(Node n) {
			return 0;
		}

		public int GetMaxBends(Node n) {
			return 0;
		}

		public int GetStepSize() {
			return 1;
		}

		/// <summary>
		/// Frees the map created in InitModel, so InitModel must have run before this.
		/// </summary>
		public void Dispose() { 
			bornNodesMap.Graph.DisposeNodeMap(nodeToSizeMap);
		}

		public bool ShallFindExactCoordinates(Node n) {
			return IsIncludedInBornNode(n);
		}

		public double GetSlope() { return 1; }
	}
}

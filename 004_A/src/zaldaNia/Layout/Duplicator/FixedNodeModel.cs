/*
 * Node model that treats all nodes as fixed. InitModel only keeps the born-node map for membership
 * checks, and every bend query returns zero, with step size 1 and slope 1.
 */
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Duplicator {
	internal sealed class FixedNodeModel : NodeModel {

		private NodeMap bornNodesMap;

		public FixedNodeModel() {
		}

		public bool IsFixed() {
			return true;
		}

		public void InitModel(NodeMap bornNodesMap) {
			this.bornNodesMap = bornNodesMap;
		}

		public bool IsIncludedInBornNode(Node n) {
			return bornNodesMap.ContainsKey(n);
		}

		/// <summary>
		/// Returns false for every node, while the other models ask for exact coordinates for born
		/// nodes.
		/// </summary>
		public bool ShallFindExactCoordinates(Node n) {
			return false;
		}

		public int GetBendCount(Node edge) { return 0; }
		public int GetBendModel(Node edge) { return 0; }
		public bool HasBends() { return false; }
		public int GetMinBends(Node n) { return 0; }
		public int GetMaxBends(Node n) { return 0; }
		public int GetStepSize() { return 1; }

		public void Dispose() { }

		public double GetSlope() { return 1; }
	}
}

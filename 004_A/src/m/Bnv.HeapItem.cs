namespace M {
	internal sealed partial class Bnv {
		internal sealed class HeapItem {
			/// <summary>
			/// Position is the item's 1-based slot in the heap array, kept current by the sift
			/// methods.
			/// </summary>
			internal int Key, Position;
			/**
			 * Holds the node the item corresponds to.
			 */
			internal rF Node;
			/**
			 * Holds the index of the node the item corresponds to.
			 */
			internal int Index;

			internal HeapItem(rF node, int index) {
				Node = node;
				Index = index;
			}
		}
	}
}

/*
 * A tree link with a mutable integer weight; it always reports a weight and is never virtual.
 */
namespace Y.util {
	internal sealed class WeightedTreeLink : TreeLink {
		
		internal int weight;
		
		public WeightedTreeLink(TreeElement a, TreeElement b, int w) : base(a, b) {
			weight = w;
		}
		
		internal override int GetWeight() { return weight; }
		
		internal void SetWeight(int w) { weight = w; }
		
		internal override bool HasWeight() { return true; }
		
		internal override bool IsVirtual() { return false; }
		
	}

}

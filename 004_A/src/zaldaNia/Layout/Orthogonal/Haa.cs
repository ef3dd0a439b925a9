/*
 * Immutable record of a start node, target node, offset, order value and side direction, fixed by
 * the constructor and read through the five accessors.
 */
namespace zaldaNia.Layout.Orthogonal
{
	internal sealed class Haa
	{
		private SN startNode;
		private SN targetNode;
		private int offset;
		private int order;
		private HaS side;


		public Haa(SN start, SN target, int offsetValue, int orderValue, HaS sideValue) 
		{
			startNode = start;
			targetNode = target;
			offset = offsetValue;
			order = orderValue;
			side = sideValue;
		}

		public SN e() {
			return startNode;
		}
		public SN b() {
			return targetNode;
		}
		public int d() {
			return offset;
		}
		public int a() {
			return order;
		}
		public HaS c() {
			return side;
		}
	}
}

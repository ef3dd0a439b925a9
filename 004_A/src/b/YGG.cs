/*
 * Orders two edges by the graph's l value for each edge's e node, scaled by 100 and passed to
 * RO.HC for the result.
 */
using System.Collections;

namespace b
{
	public class YGG : IComparer, YM.hP
	{
		public virtual int Compare(object a, object c)
		{
			var edge = (Yh) a;
			var otherEdge = (Yh) c;
			RL node = edge.e;
			RL otherNode = otherEdge.e;
			RW graph = (RW) node.w;
			return RO.HC(100.0 * (graph.l(node) - graph.l(otherNode)));
		}
	}
}

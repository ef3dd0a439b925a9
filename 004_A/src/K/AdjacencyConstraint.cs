/*
 * Holds a directed pair of segments with the segment matrix they belong to; m hands the pair to
 * that matrix's O method, and the properties expose source, target and the source's b flag.
 */
namespace k
{
	/// <summary>
	/// Adjacency constraint between two segments.
	/// </summary>
	internal sealed class AdjacencyConstraint
	{
		private cai src;
		private cai dst;
		private SegmentMatrix matrixGraph;

		public AdjacencyConstraint(cai s, cai d, SegmentMatrix l)
		{
			src = s;
			dst = d;
			matrixGraph = l;
		}

		public void m()
		{
			matrixGraph.O(src, dst);
		}

		public bool SourceFlag
		{
			get { return src.b(); }
		}

		public cai Source
		{
			get { return src; }
		}

		public cai Target
		{
			get { return dst; }
		}

		public override string ToString()
		{
			return src + " -> " + dst;
		}
	}
}
